/*
 * Reads and maintains mobile device inventory rows held in the Computer, Operating_System,
 * MobileDeviceAttributes and O_MobileIdentity tables, which are joined on Computer_Idn. Most list
 * queries pass only a WHERE fragment to GetDeviceUIDatas. That method wraps the fragment in a
 * fixed three-table SELECT, and ExecuteDeviceUIDataQuery maps each result row to a DeviceUIData.
 * Lists of user names or ids are split into IN-clause batches, one query per batch, and the
 * results are joined in batch order. Single-device reads build MobileDeviceData or Device objects
 * from one row, and the write paths copy or update attribute columns and remove records through
 * DeleteMobileDevices. Every public method opens and disposes its own database handle, so no state
 * is kept between calls and no call order is required.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using CyviVia.DataServices;

namespace Mobile.Business.Database
{
    /// <summary>
    /// Has no fields; each call gets its own database or computer handle from DBProvider and
    /// releases it before returning, so instances can be created freely.
    /// </summary>
    public class ComputersDb : IComputersDb
    {
        /// <summary>
        /// Returns a new instance on every call rather than a shared one, which costs little
        /// because the class holds no state.
        /// </summary>
        public static IComputersDb GetInstance()
        {
            return new ComputersDb();
        }

        /// <summary>
        /// Lists each distinct owner address of devices whose Ownership is not Unowned, sorted
        /// ascending.
        /// </summary>
        public string[] GetUserNames()
        {
            string[] userNames;

            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                // The Ownership test is a plain <> comparison with no IS NULL branch, so standard
                // SQL treats it as unknown for rows whose Ownership is NULL. Those addresses are
                // therefore left out here, although the device-list queries below keep such rows.
                // The Unowned enum name is bound as the single ? parameter.
                DataTable dt =
                    db.ExecuteDataTable(@"SELECT DISTINCT mda.SMTPAddress 
										FROM MobileDeviceAttributes mda 
                                                        WHERE mda.Ownership <> ?
										ORDER BY mda.SMTPAddress ASC", Mobile.Public.DeviceOwnership.Unowned.ToString());

                List<string> userList = new List<string>();

                foreach (DataRow row in dt.Rows)
                {
                    DataRowHelper drh = new DataRowHelper(row);
                    // null is the fallback handed to the helper for this column, so a row without
                    // an address can put a null entry into the returned array.
                    userList.Add(drh.GetString("SMTPAddress", null));
                }

                userNames = userList.ToArray();
            }

            return userNames;
        }        

        /// <summary>
        /// Maps owner addresses to Computer_Idn values with no ownership or OS filter, so unowned
        /// devices are included, and an address with three devices yields three ids.
        /// </summary>
        public int[] GetComputerIdnsForUserNames(string[] userNames)
        {
            int[] computerIds;

            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                List<int> computerIdList = new List<int>();

                // The addresses go into IN clauses of up to 50 bound parameters each, with one
                // query per batch. InClauseText holds the placeholder list and Parameters holds
                // the matching values in the same order. For example, 120 addresses give batches
                // of 50, 50 and 20, and the ids come back in that batch order.
                foreach (InClauseData data in InClauseHelper.GetInClauses(userNames, 50, p => p))
                {
                    string sql =
                        string.Format(@"SELECT Computer_Idn FROM MobileDeviceAttributes mda WHERE mda.SMTPAddress IN {0}", data.InClauseText);

                    DataTable dt = db.ExecuteDataTable(sql, data.Parameters);

                    foreach (DataRow row in dt.Rows)
                    {
                        DataRowHelper drh = new DataRowHelper(row);
                        // 0 is the fallback passed to the helper for this column.
                        computerIdList.Add(drh.GetInt("Computer_Idn", 0));
                    }
                }

                computerIds = computerIdList.ToArray();
            }

            return computerIds;
        }

        /// <summary>
        /// Returns every owned device for one owner address; rows with NULL Ownership are
        /// kept by the explicit IS NULL branch.
        /// </summary>
        public Mobile.Public.DeviceUIData[] GetDeviceDatasForUserName(string userName)
        {

            // The fragment must carry the mda-to-os and mda-to-c join conditions, because
            // GetDeviceUIDatas lists the three tables without joins. The address stays a bound ?
            // parameter, while the Unowned text is spliced in as a quoted literal that compares
            // against the same string.
            string whereConditions = string.Format(
                @"mda.SMTPAddress = ? 
                                         AND 
                                         (mda.Ownership is null OR mda.Ownership <> '{0}')  
                                         AND 
                                         mda.Computer_Idn = os.Computer_Idn 
                                         AND 
                                         mda.Computer_Idn = c.Computer_Idn",
                Mobile.Public.DeviceOwnership.Unowned.ToString());
            // userName becomes the only element of the params array and fills the single ?
            // placeholder.
            return GetDeviceUIDatas(whereConditions, userName);
        }

        /// <summary>
        /// Same batched owner lookup as GetDeviceDatasForUserNames, narrowed to rows whose
        /// Computer.ScanType is 'Agentless Mobile' and whose OSType is 'Android'; unowned devices
        /// are excluded and NULL ownership is kept.
        /// </summary>
        public Mobile.Public.DeviceUIData[] GetAndroidEASDeviceDatasForUserNames(string[] userNames)
        {
            // accumulated list of all datas
            List<Mobile.Public.DeviceUIData> allDatas = new List<Mobile.Public.DeviceUIData>();

            // process the userNames in chunks
            foreach (InClauseData data in InClauseHelper.GetInClauses(userNames, 50, userName => userName))
            {
                Mobile.Diagnostics.RollingLog.Log("GetAndroidEASDeviceDatasForUserNames: SMTPAddress is {0}", data.Parameters);

                // query based on the where clause generated
                string whereConditions = string.Format(
                                               @"mda.SMTPAddress IN {0} 
                                                AND 
                                                c.ScanType = 'Agentless Mobile'
                                                AND
                                                os.OSType = 'Android'
                                                AND
                                                (mda.Ownership is null OR mda.Ownership <> '{1}')  
                                                AND 
                                                mda.Computer_Idn = os.Computer_Idn 
                                                AND 
                                                mda.Computer_Idn = c.Computer_Idn",
                                               data.InClauseText,
                                               Mobile.Public.DeviceOwnership.Unowned.ToString()
                                               );
                // Each batch opens its own database handle inside GetDeviceUIDatas, so 120
                // addresses mean three separate queries, with results appended in batch order.
                Mobile.Public.DeviceUIData[] deviceDatas =
                            GetDeviceUIDatas(whereConditions, data.Parameters);

                // add results to allDatas
                allDatas.AddRange(deviceDatas);
            }

            return allDatas.ToArray<Mobile.Public.DeviceUIData>();
        }

        /// <summary>
        /// Returns all owned devices for a list of owner addresses, querying in IN-clause
        /// batches of up to 50 and joining the per-batch arrays; rows with NULL Ownership are kept.
        /// </summary>
        public Mobile.Public.DeviceUIData[] GetDeviceDatasForUserNames(string[] userNames)
        {
            // accumulated list of all datas
            List<Mobile.Public.DeviceUIData> allDatas = new List<Mobile.Public.DeviceUIData>();

            // process the userNames in chunks
            foreach (InClauseData data in InClauseHelper.GetInClauses(userNames, 50, userName => userName))
            {
                // query based on the where clause generated
                string whereConditions = string.Format(
                                               @"mda.SMTPAddress IN {0} 
                                                AND 
                                                (mda.Ownership is null OR mda.Ownership <> '{1}')  
                                                AND 
                                                mda.Computer_Idn = os.Computer_Idn 
                                                AND 
                                                mda.Computer_Idn = c.Computer_Idn",
                                               data.InClauseText,
                                               Mobile.Public.DeviceOwnership.Unowned.ToString()
                                               );
                Mobile.Public.DeviceUIData[] deviceDatas =
                            GetDeviceUIDatas(whereConditions, data.Parameters);

                // add results to allDatas
                allDatas.AddRange(deviceDatas);
            }

            return allDatas.ToArray<Mobile.Public.DeviceUIData>();
        }

        /// <summary>
        /// Looks up one device by Computer.DeviceId, not by the attribute-table DeviceID that is
        /// exposed as EASID. No ownership test is applied, so unowned devices can be returned.
        /// </summary>
        public Mobile.Public.DeviceUIData GetDevicesUIByEASID(string EASID)
        {
            Mobile.Public.DeviceUIData data = null;
            Mobile.Public.DeviceUIData[] devices = null;

            string whereConditions = @"c.DeviceId = ?  
                                      AND 
                                      c.Computer_Idn = mda.Computer_Idn
                                      AND 
                                      mda.Computer_Idn = os.Computer_Idn";

            devices = GetDeviceUIDatas(whereConditions, EASID);
            // Exactly one match is required. No row and two or more rows with the same DeviceId
            // both give null, so callers cannot tell those cases apart.
            if (devices != null && devices.Length == 1)
            {
                data = devices[0];
            }

            return data;
        }

        /// <summary>
        /// Returns owned devices whose Computer.RecordDate is later than the given value.
        /// The comparison is strict, so a device recorded at exactly that instant is excluded. The
        /// value is bound as given, so it must be in the same time base as RecordDate.
        /// </summary>
        public Mobile.Public.DeviceUIData[] GetDevicesDiscoveredSinceDate(DateTime utcDateTime)
        {
            string whereConditions = @"c.RecordDate > ? 
                                      AND 
                                      (mda.Ownership is null OR mda.Ownership <> ?)  
                                      AND 
                                      c.Computer_Idn = mda.Computer_Idn
                                      AND 
                                      mda.Computer_Idn = os.Computer_Idn";
            // The two arguments fill the two ? placeholders in textual order: first RecordDate,
            // then Ownership.
            return GetDeviceUIDatas(whereConditions, utcDateTime, Mobile.Public.DeviceOwnership.Unowned.ToString());
        }

        /// <summary>
        /// Returns every device with a non-null Computer.PrimaryOwner, whatever its Ownership
        /// value.
        /// </summary>
        public Mobile.Public.DeviceUIData[] GetOwnedDevices()
        {
            string whereConditions = @"c.PrimaryOwner IS NOT NULL
                                    AND 
                                    mda.computer_idn = c.computer_idn 
                                    AND 
                                    mda.computer_idn = os.computer_idn";

            // In C#, a bare null passed for a params object[] argument arrives as a null array,
            // not as an array holding one null, so queryParams reaches ExecuteDataTable as null;
            // this fragment has no placeholders.
            Mobile.Public.DeviceUIData[] devices = GetDeviceUIDatas(whereConditions, null);
            return devices;
        }

        /// <summary>
        /// Returns the devices whose Ownership equals Unowned, which is exactly the set the other
        /// list queries exclude.
        /// </summary>
        public Mobile.Public.DeviceUIData[] GetDevicesNotOwned()
        {
            string whereConditions = @"mda.Ownership = ?
                                    AND 
                                    mda.computer_idn = c.computer_idn 
                                    AND 
                                    mda.computer_idn = os.computer_idn";

            Mobile.Public.DeviceUIData[] devices = GetDeviceUIDatas(whereConditions, Mobile.Public.DeviceOwnership.Unowned.ToString()); ;
            return devices;
        }

        /// <summary>
        /// Returns devices flagged as managed in O_MobileIdentity (omi.Managed = 1). It builds its
        /// own SQL because GetDeviceUIDatas has a fixed FROM list without O_MobileIdentity. The
        /// select list copies that query column for column, since ExecuteDeviceUIDataQuery reads
        /// values by those names.
        /// </summary>
        public Mobile.Public.DeviceUIData[] GetAllManagedDevices()
        {
            Mobile.Public.DeviceUIData[] devices = null;

            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                string sql = @"SELECT c.Computer_Idn, 
		                                                    c.RecordDate,   
		                                                    c.LastUpdInvSvr,                                                    
		                                                    c.DeviceID, 
		                                                    os.OSType, 
		                                                    c.Type,
		                                                    c.ScanType,
		                                                    c.PrimaryOwner,
		                                                    c.Model,
		                                                    mda.MobileIdentity,
		                                                    mda.WipeRequestTime,
		                                                    mda.WipeAckTime,
		                                                    mda.PhoneNumber,                                                    
		                                                    mda.LastSyncTime,                                                    
		                                                    mda.ServerType,
		                                                    mda.Carrier,
		                                                    mda.WipeState,
		                                                    mda.Ownership,
		                                                    mda.SMTPAddress,
		                                                    mda.Managed,
		                                                    mda.DeviceID as EASID
							                             FROM Computer c, Operating_System os, MobileDeviceAttributes mda, O_MobileIdentity omi 
							                             WHERE omi.Managed = ?
                                    AND 
                                    omi.computer_idn = c.computer_idn 
                                    AND 
                                    omi.computer_idn = os.computer_idn
                                    AND
                                    mda.computer_idn = omi.computer_idn";

                // The single value 1 fills the ? in the omi.Managed test, and the array is handed
                // straight to the row mapper.
                devices = ExecuteDeviceUIDataQuery(new object[] { 1 }, db, sql);
            }

            return devices;
        }

        public Mobile.Public.DeviceUIData[] GetDevicesAboutToBeWiped()
        {
            // Lists owned devices whose WipeState text is the PendingWipe name.
            return GetDevicesInWipeState(Mobile.Public.DeviceWipeState.PendingWipe);
        }

        public Mobile.Public.DeviceUIData[] GetDevicesThatHaveBeenWiped()
        {
            return GetDevicesInWipeState(Mobile.Public.DeviceWipeState.Wiped);
        }

        /// <summary>
        /// Shared body for the two wipe-state lists. The enum name is bound as the WipeState text,
        /// so the column must hold the exact enum name spelling. Unowned devices are filtered out
        /// and NULL ownership is kept.
        /// </summary>
        private Mobile.Public.DeviceUIData[] GetDevicesInWipeState(Mobile.Public.DeviceWipeState state)
        {
            Mobile.Public.DeviceUIData[] devices = GetDeviceUIDatas(@"mda.WipeState = ?
                                             AND
                                             (mda.Ownership is null OR mda.Ownership <> ?)
                                             AND 
                                             mda.computer_idn = c.computer_idn 
                                             AND 
                                             mda.computer_idn = os.computer_idn",
                                                                        state.ToString(),
                                                                        Mobile.Public.DeviceOwnership.Unowned.ToString()
                                                                        );

            return devices;
        }

        /// <summary>
        /// Returns every device that has matching rows in all three tables, with no ownership
        /// filter; calling with no extra arguments binds an empty parameter array.
        /// </summary>
        public Mobile.Public.DeviceUIData[] GetAllDevices()
        {
            return GetDeviceUIDatas(
                                                                @"mda.computer_idn = c.computer_idn
                                      AND 
                                      mda.computer_idn = os.computer_idn");
        }


        /// <summary>
        /// Fetches devices for a list of Computer_Idn values, 50 ids per IN clause, with no
        /// ownership filter. An id that lacks a Computer, Operating_System or
        /// MobileDeviceAttributes row is left out of the result.
        /// </summary>
        public Mobile.Public.DeviceUIData[] GetDevicesForComputerIds(int[] computerIds)
        {
            // accumulated list of all datas
            List<Mobile.Public.DeviceUIData> allDatas = new List<Mobile.Public.DeviceUIData>();

            // process the computerIds in chunks
            foreach (InClauseData data in InClauseHelper.GetInClauses(computerIds, 50, computerId => computerId))
            {
                // query based on the where clause generated
                string whereConditions = string.Format(
                                               @"mda.Computer_idn IN {0} 
                                                AND 
                                                mda.Computer_Idn = os.Computer_Idn 
                                                AND 
                                                mda.Computer_Idn = c.Computer_Idn",
                                               data.InClauseText
                                               );
                Mobile.Public.DeviceUIData[] deviceDatas =
                            GetDeviceUIDatas(whereConditions, data.Parameters);

                // add results to allDatas
                allDatas.AddRange(deviceDatas);
            }

            return allDatas.ToArray<Mobile.Public.DeviceUIData>();
        }


        /// <summary>
        /// Returns Computer.ScanType for one id, or null when the id matches no row.
        /// </summary>
        public string GetScanType(int ComputerIdn)
        {
            string sType = null;
            Mobile.Diagnostics.RollingLog.Log("GetScanType Enter {0}", ComputerIdn);

            IDatabase instance = DBProvider.GetDatabaseInstance();
            try
            {
                DataTable dataTable = instance.ExecuteDataTable("SELECT ScanType FROM Computer WHERE Computer_Idn = ?", ComputerIdn);
                // Anything other than exactly one row, including duplicates, leaves the result
                // null.
                if (dataTable != null && dataTable.Rows.Count == 1)
                {
                    DataRow dataRow = dataTable.Rows[0];
                    // A NULL column arrives as DBNull and is read as null.
                    sType = dataRow["ScanType"] as string;
                }
            }
            catch (Exception ex)
            {
                Mobile.Diagnostics.RollingLog.Log("GetScanType Exception: {0}", ex.Message);
                throw ex;
            }
            finally
            {
                // The finally block disposes the handle on both success and failure, the same
                // guarantee the using blocks elsewhere give.
                if (instance != null)
                {
                    instance.Dispose();
                    instance = null;
                }
            }

            return sType;
        }


        /// <summary>
        /// Returns the O_MobileIdentity Computer_Idn whose EASID matches, or -1 when there is no
        /// match or more than one.
        /// </summary>
        public int GetIdByEASID(string EASID)
        {
            // returned var
            int Id = -1;

            // will dispose automatically
            using (IDatabase instance = DBProvider.GetDatabaseInstance())
            {
                // query the O_MobileIdentity for the devices passed
                DataTable dataTable = instance.ExecuteDataTable("SELECT Computer_Idn FROM O_MobileIdentity WHERE EASID = ?", EASID);
                if ((dataTable != null) && (dataTable.Rows.Count == 1))
                {
                    DataRow dataRow = dataTable.Rows[0];
                    // This unboxing cast needs the column to come back as a 32-bit integer; any
                    // other numeric type throws InvalidCastException.
                    Id = (int)dataRow["Computer_Idn"];
                }
            }

            return Id;
        }

       

        /// <summary>
        /// Merge a device 
        /// </summary>
        public void MergeMobileDeviceAttributeRecords(int targetId, int SourceId, string[] fields)
        {
            // will dispose automatically
            using (IDatabase instance = DBProvider.GetDatabaseInstance())
            {
                // Copies the listed MobileDeviceAttributes columns from the SourceId row onto the
                // targetId row, one column at a time, and then deletes the source device. Each
                // name is placed into the SQL text, so it must be an exact column name of that
                // table. With fields {"Carrier","PhoneNumber"}, SourceId 12 and targetId 7, this
                // runs two SELECTs and two UPDATEs and then deletes device 12. An empty array only
                // deletes.
                Mobile.Diagnostics.RollingLog.Log("MergeMobileDeviceAttributeRecords: Enter");

                // loop through all of the fields provided
                foreach (String field in fields)
                {
                    Mobile.Diagnostics.RollingLog.Log("{0},{1}", field, SourceId);

                    // build the query
                    string getSrcValue = String.Format("SELECT {0} FROM MobileDeviceAttributes WHERE Computer_Idn = ?", field);
                    // The value read from the source is bound unchanged to the UPDATE, so the
                    // target takes whatever the source holds for that column.
                    object valueToCopy = instance.ExecuteScalar(getSrcValue, SourceId);

                    // build the query
                    string copyValueToDest = String.Format("UPDATE MobileDeviceAttributes SET {0} = ? WHERE Computer_Idn = ?", field);
                    Mobile.Diagnostics.RollingLog.Log("query string {0}", copyValueToDest);
                    instance.ExecuteNonQuery(copyValueToDest, valueToCopy, targetId);
                }

                // Deletion happens only after every column has been copied, since deleting first
                // would leave nothing to read. It runs through the computer handle opened by
                // DeleteMobileDevices while this database handle is still open.
                Mobile.Diagnostics.RollingLog.Log("Deleteing device {0}", SourceId);

                // delete the source id we don't need it anymore
                DeleteMobileDevices(new int[] { SourceId });
            }
        }

        /// <summary>
        /// Writes "Field = ? " and adds the time only when time is non-null, putting a comma first
        /// if an earlier field was already written. It returns whether any field has been written
        /// so far. For example, with hasValue false and a set time it writes "FirstSyncTime = ? "
        /// and returns true, and the next set field then gets ",LastSyncTime = ? ".
        /// </summary>
        private bool AppendTime(StringBuilder accum, List<object> parameters, string Field, DateTime? time, bool hasValue)
        {
            bool hasValueStatus = hasValue;
            if (time != null)
            {
                if (hasValue)
                {
                    accum.Append(",");
                }
                accum.AppendFormat("{0} = ? ", Field);
                // The placeholder and its value are added together, which keeps parameters in the
                // same order as the ? marks in the text.
                parameters.Add(time.Value);
                hasValueStatus = true;
            }
            return hasValueStatus;
        }

        /// <summary>
        /// Unlike AppendTime, this always writes the field and turns a null value into an empty
        /// string, so a null property sets the column to '' instead of leaving it alone. It
        /// therefore always returns true.
        /// </summary>
        private bool AppendString(StringBuilder accum, List<object> parameters, string Field, string value, bool hasValue)
        {
            bool hasValueStatus = hasValue;
            if (hasValue)
            {
                accum.Append(",");
            }
            accum.AppendFormat("{0} = ? ", Field);
            parameters.Add(value ?? string.Empty);
            hasValueStatus = true;
            return hasValueStatus;
        }

        /// <summary>
        /// Merge device info
        /// </summary>
        public void MergeDevice(int sourceId, Mobile.Public.Device device)
        {
            // will dispose
            using (IDatabase instance = DBProvider.GetDatabaseInstance())
            {
                // Updates the MobileDeviceAttributes row whose Computer_Idn is sourceId with the
                // device's non-null timestamps plus its Carrier and SMTPAddress. Any exception is
                // logged and swallowed, so the caller gets no sign that the update failed.
                try
                {
                    // hasValue is passed through the helpers to decide where commas go, and each
                    // helper's return value becomes the next input.
                    bool hasValue = false;
                    StringBuilder query = new StringBuilder();
                    List<object> parameters = new List<object>();

                    query.Append("UPDATE MobileDeviceAttributes SET ");

                    // helper function to manage surting " , " in between the fields
                    hasValue = AppendTime(query, parameters, "LastSyncAttemptTime", device.LastSyncAttemptTime, hasValue);
                    hasValue = AppendTime(query, parameters, "FirstSyncTime", device.FirstSyncTime, hasValue);
                    hasValue = AppendTime(query, parameters, "LastSyncTime", device.LastSyncTime, hasValue);
                    hasValue = AppendTime(query, parameters, "WipeSentTime", device.WipeSentTime, hasValue);
                    hasValue = AppendTime(query, parameters, "WipeRequestTime", device.WipeRequestTime, hasValue);
                    hasValue = AppendTime(query, parameters, "WipeAckTime", device.WipeAckTime, hasValue);
                    // Example: with all six times null, Carrier "X" and SMTPAddress null, the text
                    // becomes "UPDATE MobileDeviceAttributes SET Carrier = ? ,SMTPAddress = ? "
                    // with the parameters "X" and "".
                    hasValue = AppendString(query, parameters, "Carrier", device.Carrier, hasValue);
                    hasValue = AppendString(query, parameters, "SMTPAddress", device.SMTPAddress, hasValue);

                    // Because the two AppendString calls always add a field, hasValue is true by
                    // this point and the update always runs.
                    if (hasValue)
                    {
                        // then we update the database
                        query.AppendFormat(" WHERE Computer_Idn = {0}", sourceId);

                        Mobile.Diagnostics.RollingLog.Log("MergeDevice query string {0}", query);

                        instance.ExecuteNonQuery(query.ToString(), parameters.ToArray());
                    }
                }
                catch (Exception ex)
                {
                    Mobile.Diagnostics.RollingLog.Log("MergeDevice Exception: {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Finds a device by the PhoneNumber stored in O_MobileIdentity, not the attribute-table
        /// column. A null or empty number returns null without touching the database.
        /// </summary>
        public Mobile.Public.IMobileDeviceData GetMobileDevicesForPhoneNumber(string phoneNumber)
        {
            Mobile.Public.IMobileDeviceData data = null;

            if (phoneNumber != null && phoneNumber != String.Empty)
            {
                using (IDatabase db = DBProvider.GetDatabaseInstance())
                {
                    string query =
                            @"
                   SELECT
                        c.Computer_Idn,
                        c.DeviceID, 
                        os.OSType, 
                        c.Type,
                        c.ScanType,
                        mda.MobileIdentity,
                        mda.Model,
                        mda.SMTPAddress,
                        mda.LastSyncTime,                                                    
                        mda.ServerType,
                        mda.Carrier,
                        o_mId.PhoneNumber,                                                    
                        o_mId.EASID
					FROM Computer c, Operating_System os, MobileDeviceAttributes mda,O_MobileIdentity o_mId
					WHERE o_mId.PhoneNumber = ? AND 
                    mda.Computer_Idn = os.Computer_Idn AND 
                    mda.Computer_Idn = c.Computer_Idn AND
                    o_mId.Computer_Idn = c.Computer_Idn";

                    DataTable dt = db.ExecuteDataTable(query, phoneNumber);
                    // When several devices share the number, only the first returned row is used;
                    // the query has no ORDER BY, so which row that is depends on the database.
                    if (dt != null && dt.Rows.Count >= 1)
                    {
                        DataRow row = dt.Rows[0];
                        data = new Mobile.Public.MobileDeviceData();
                        // A NULL text column arrives as DBNull and is read as null.
                        data.carrier = row["Carrier"] as string;
                        data.computerIdn = (int)row["computer_Idn"];
                        data.deviceId = row["DeviceID"] as string;
                        data.model = row["Model"] as string;
                        data.os = row["OSType"] as string;
                        data.owner = row["SMTPAddress"] as string;
                        data.phoneNumber = row["PhoneNumber"] as string;
                        data.scanType = row["ScanType"] as string;
                        data.type = row["Type"] as string;
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Reads one device by Computer_Idn, joined to its O_MobileIdentity row, and needs exactly
        /// one result; a device with no identity row, or with several, yields null.
        /// </summary>
        public Mobile.Public.IMobileDeviceData GetMobileDevice(int computerIdn)
        {
            Mobile.Public.IMobileDeviceData data = null;
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                try
                {
                    Mobile.Diagnostics.RollingLog.Log("GetMobileDevice computerIdn is {0}", computerIdn);

                    DataTable dt = db.ExecuteDataTable(
                           @"
                   SELECT
                        c.Computer_Idn,
                        c.DeviceID, 
                        os.OSType, 
                        c.Type,
                        c.ScanType,
                        mda.MobileIdentity,
                        mda.Model,
                        mda.SMTPAddress,
                        mda.LastSyncTime,                                                    
                        mda.ServerType,
                        mda.Carrier,
                        o_mobileIdentitiy.PhoneNumber,                                                    
                        o_mobileIdentitiy.EASID
					FROM Computer c, Operating_System os, MobileDeviceAttributes mda,O_MobileIdentity o_mobileIdentitiy
					WHERE c.Computer_Idn = ? AND 
                    mda.Computer_Idn = os.Computer_Idn AND 
                    mda.Computer_Idn = c.Computer_Idn AND
                    o_mobileIdentitiy.Computer_Idn = c.Computer_Idn",
                            computerIdn);
                    Mobile.Diagnostics.RollingLog.Log("GetMobileDevice: got {0} rows", dt.Rows.Count);

                    if (dt != null && dt.Rows.Count == 1)
                    {
                        DataRow row = dt.Rows[0];
                        data = new Mobile.Public.MobileDeviceData();
                        // Convert.ToString turns a DBNull column into an empty string, so missing
                        // text fields come back as "" instead of throwing. Convert.ToInt32 still
                        // throws on a NULL id.
                        data.carrier = System.Convert.ToString(row["Carrier"]);
                        data.computerIdn = System.Convert.ToInt32(row["computer_Idn"]);
                        data.deviceId = System.Convert.ToString(row["DeviceID"]);
                        data.model = System.Convert.ToString(row["Model"]);
                        data.os = System.Convert.ToString(row["OSType"]);
                        data.owner = System.Convert.ToString(row["SMTPAddress"]);
                        data.phoneNumber = System.Convert.ToString(row["PhoneNumber"]);
                        data.scanType = System.Convert.ToString(row["ScanType"]);
                        data.type = System.Convert.ToString(row["Type"]);
                        data.EASID = System.Convert.ToString(row["EASID"]);
                    }
                }
                catch (Exception ex)
                {
                    Mobile.Diagnostics.RollingLog.Log("GetMobileDevice Exception {0}", ex.Message);
                    // Errors are logged and rethrown, and the using block still disposes the
                    // handle on the way out.
                    throw ex;
                }
            }

            Mobile.Diagnostics.RollingLog.Log("GetMobileDevice Exit");
            return data;
        }

        /// <summary>
        /// Deletes the given devices through the computer handle rather than with SQL against the
        /// attribute table; MergeMobileDeviceAttributeRecords also depends on it to remove the
        /// merged source.
        /// </summary>
        public void DeleteMobileDevices(int[] computerIdns)
        {
            // will dispose automatically
            using (IComputer instance = DBProvider.GetComputerInstance())
            {
                // queued devices to delete
                System.Collections.ArrayList devicesToDelete = new System.Collections.ArrayList();
                // The ids are copied into a non-generic ArrayList, which is what DeleteDevices
                // receives. A null array makes AddRange throw ArgumentNullException before
                // anything is deleted, and an empty array passes an empty list.
                devicesToDelete.AddRange(computerIdns);

                // delete the devices
                instance.DeleteDevices(devicesToDelete);
            }
        }

        /// <summary>
        /// Wraps a caller's WHERE fragment in the common device SELECT. The FROM clause lists
        /// Computer c, Operating_System os and MobileDeviceAttributes mda without JOIN syntax, so
        /// the fragment must supply both Computer_Idn equalities or the result becomes a cross
        /// product of the three tables. Fragment placeholders are filled from queryParams in
        /// textual order.
        /// </summary>
        private Mobile.Public.DeviceUIData[] GetDeviceUIDatas(string whereConditions, params object[] queryParams)
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                // The fragment is inserted as raw text after WHERE, so it must use the c, os and
                // mda aliases defined in this FROM list.
                string sql =
                            string.Format(@"SELECT c.Computer_Idn, 
		                                                    c.RecordDate,   
		                                                    c.LastUpdInvSvr,                                                    
		                                                    c.DeviceID, 
		                                                    os.OSType, 
		                                                    c.Type,
		                                                    c.ScanType,
		                                                    c.PrimaryOwner,
		                                                    c.Model,
		                                                    mda.MobileIdentity,
		                                                    mda.WipeRequestTime,
		                                                    mda.WipeAckTime,
		                                                    mda.PhoneNumber,                                                    
		                                                    mda.LastSyncTime,                                                    
		                                                    mda.ServerType,
		                                                    mda.Carrier,
		                                                    mda.WipeState,
		                                                    mda.Ownership,
		                                                    mda.SMTPAddress,
		                                                    mda.Managed,
		                                                    mda.DeviceID as EASID
							                             FROM Computer c, Operating_System os, MobileDeviceAttributes mda 
							                             WHERE {0}",
                                        whereConditions);

                // The handle stays open until ExecuteDeviceUIDataQuery has read every row, and
                // only then does the using block dispose it.
                return ExecuteDeviceUIDataQuery(queryParams, db, sql);
            }
        }

        /// <summary>
        /// Runs the query and maps each row to a DeviceUIData by column name. Any select list
        /// passed in must supply every column read here, including EASID as the alias for
        /// mda.DeviceID. Rows keep the order the database returns them in.
        /// </summary>
        private Mobile.Public.DeviceUIData[] ExecuteDeviceUIDataQuery(object[] queryParams, IDatabase db, string sql)
        {
            DataTable dt = db.ExecuteDataTable(sql, queryParams);

            List<Mobile.Public.DeviceUIData> dataList =
                new List<Mobile.Public.DeviceUIData>();

            foreach (DataRow row in dt.Rows)
            {
                DataRowHelper helper = new DataRowHelper(row);
                Mobile.Public.DeviceUIData data = new Mobile.Public.DeviceUIData();
                // The second argument of each helper call is the fallback chosen for that column:
                // 0 for ids, null for text, and the Unknown, MobileDevice or None
                // enum members.
                data.Computer_Idn = helper.GetInt("Computer_Idn", 0);
                data.FirstSeenOn = helper.GetDateTime("RecordDate");
                data.LastScanned = helper.GetDateTime("LastUpdInvSvr");
                // DeviceID comes from Computer.DeviceID, while EASID below comes from
                // MobileDeviceAttributes.DeviceID through the alias.
                data.DeviceID = helper.GetString("DeviceID", null);
                data.OS = helper.GetEnum<Mobile.Public.Device.OperatingSystems>("OSType", Mobile.Public.Device.OperatingSystems.Unknown, true);
                data.Type = helper.GetEnum<Mobile.Public.Device.Types>("Type", Mobile.Public.Device.Types.MobileDevice);
                data.Model = helper.GetString("Model", null);
                // Owner is Computer.PrimaryOwner, which is separate from the SMTPAddress on the
                // attribute row.
                data.Owner = helper.GetString("PrimaryOwner", null);
                data.SMTPAddress = helper.GetString("SMTPAddress", null);
                data.WipeReceivedTime = helper.GetDateTime("WipeRequestTime");
                data.WipeAcknowledgedTime = helper.GetDateTime("WipeAckTime");
                data.PhoneNumber = helper.GetString("PhoneNumber", null);
                data.LastSyncTime = helper.GetDateTime("LastSyncTime");
                data.ServerType = helper.GetEnum<Mobile.Public.ServerTypes>("ServerType", Mobile.Public.ServerTypes.Unknown);
                // For rows whose ScanType equals "Mobile Agent" under the case-sensitive
                // String.Compare, the stored ServerType is replaced by MDM and LastSyncTime by
                // the LastUpdInvSvr scan time already read into LastScanned; a NULL ScanType
                // matches nothing.
                if ((String.Compare(helper.GetString("ScanType", null), "Mobile Agent") == 0))
                {
                    data.ServerType = Mobile.Public.ServerTypes.MDM;
                    data.LastSyncTime = data.LastScanned;
                }
                data.Carrier = helper.GetString("Carrier", null);
                data.WipeState = helper.GetEnum<Mobile.Public.DeviceWipeState>("WipeState", Mobile.Public.DeviceWipeState.None);
                data.Ownership = helper.GetEnum<Mobile.Public.DeviceOwnership>("Ownership", Mobile.Public.DeviceOwnership.Unknown);
                data.ManagedDevice = helper.GetInt("Managed", (int)0);
                data.WipeState = helper.GetEnum<Mobile.Public.DeviceWipeState>("WipeState", Mobile.Public.DeviceWipeState.None);
                data.Ownership = helper.GetEnum<Mobile.Public.DeviceOwnership>("Ownership", Mobile.Public.DeviceOwnership.Unknown);
                data.EASID = helper.GetString("EASID", null);

                dataList.Add(data);
            }

            return dataList.ToArray<Mobile.Public.DeviceUIData>();
        }

        /// <summary>
        /// Builds a full Device from the attribute row for one Computer_Idn, and returns null when
        /// ExecuteRow yields no row.
        /// </summary>
        public Mobile.Public.Device GetDevice(int computerId)
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                // mda.* brings in every attribute column, including its own Type, so Computer.Type
                // is aliased Computer_Type to keep the two apart. GetDeviceFromDataRow reads
                // Computer_Type for the parsed type and Type for the raw one.
                DataRow row = db.ExecuteRow(
                    @"select os.OSType, mda.*, c.Type as Computer_Type
										from MobileDeviceAttributes mda, Operating_System os, Computer c
										where mda.Computer_Idn = ? and mda.Computer_Idn = os.Computer_Idn and
                                                        c.Computer_Idn = mda.Computer_idn",
                    computerId);

                return GetDeviceFromDataRow(row);
            }
        }

        /// <summary>
        /// Runs the same query as the one-argument GetDevice and also returns the server type
        /// parsed as a ServerTypes value; when no row is found, the outs are null and Unknown.
        /// </summary>
        public void GetDevice(int computerId, out Mobile.Public.Device device, out Mobile.Public.ServerTypes serverType)
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                DataRow row = db.ExecuteRow(
                    @"select os.OSType, mda.*, c.Type as Computer_Type
										from MobileDeviceAttributes mda, Operating_System os, Computer c
										where mda.Computer_Idn = ? and mda.Computer_Idn = os.Computer_Idn and
                                                        c.Computer_Idn = mda.Computer_idn",
                    computerId);

                device = GetDeviceFromDataRow(row, out serverType);
            }
        }

        /// <summary>
        /// Overload for callers that do not need the server type; the out value is thrown away.
        /// </summary>
        private Mobile.Public.Device GetDeviceFromDataRow(DataRow row)
        {
            Mobile.Public.ServerTypes serverType;

            return GetDeviceFromDataRow(row, out serverType);
        }

        /// <summary>
        /// Maps an attribute row to a Device by column name, and returns null for a null row.
        /// </summary>
        private Mobile.Public.Device GetDeviceFromDataRow(DataRow row, out Mobile.Public.ServerTypes serverType)
        {
            // The out parameter is set before the null check because C# requires it on every
            // return path, so a null row reports Unknown.
            serverType = Mobile.Public.ServerTypes.Unknown;

            if (row == null)
                return null;

            DataRowHelper helper = new DataRowHelper(row);

            serverType = helper.GetEnum<Mobile.Public.ServerTypes>("ServerType", Mobile.Public.ServerTypes.Unknown);

            // The constructor argument is read from the MobileIdentity column, the same value
            // assigned to Identity below.
            Mobile.Public.Device device = new Mobile.Public.Device(helper.GetString("MobileIdentity", null));
            device.DeviceID = helper.GetString("DeviceID", null);
            device.Type = helper.GetEnum<Mobile.Public.Device.Types>("Computer_Type", Mobile.Public.Device.Types.MobileDevice);
            device.LastPingHeartbeat = helper.GetUInt("LastPingHeartBeat", 0);
            device.Carrier = helper.GetString("Carrier", null);
            device.FirstSyncTime = helper.GetDateTime("FirstSyncTime");
            device.FriendlyName = helper.GetString("FriendlyName", null);
            device.IMEI = helper.GetString("IMEI", null);
            device.LastPingHeartbeat = helper.GetUInt("LastPingHeartbeat", 0);
            device.LastSyncAttemptTime = helper.GetDateTime("LastSyncAttemptTime");
            device.LastSyncTime = helper.GetDateTime("LastSyncTime");
            device.ManagmentServer = helper.GetString("ManagmentServer", null);
            device.Identity = helper.GetString("MobileIdentity", null);
            device.Model = helper.GetString("Model", null);
            device.RawModel = helper.GetString("ModelOriginal", null);
            device.RawOS = helper.GetString("OperatingSystem", null);
            device.OperatingSystemLanguage = helper.GetString("OperatingSystemLanguage", null);
            device.OperatingSystemVersion = helper.GetString("OperatingSystemVersion", null);
            device.Ownership = helper.GetEnum<Mobile.Public.DeviceOwnership>("Ownership", Mobile.Public.DeviceOwnership.Unknown);
            device.PhoneNumber = helper.GetString("PhoneNumber", null);
            device.Protocol = helper.GetString("Protocol", null);
            device.SMTPAddress = helper.GetString("SMTPAddress", null);
            // The device's string ServerType keeps the raw column text, while the out parameter
            // holds the value parsed into the enum.
            device.ServerType = helper.GetString("ServerType", null);
            device.SimID = helper.GetString("SimID", null);
            device.RawType = helper.GetString("Type", null);
            device.WipeAckTime = helper.GetDateTime("WipeAckTime");
            device.WipeRequestTime = helper.GetDateTime("WipeRequestTime");
            device.WipeSentTime = helper.GetDateTime("WipeSentTime");
            device.WipeState = helper.GetEnum<Mobile.Public.DeviceWipeState>("WipeState", Mobile.Public.DeviceWipeState.None);
            device.ManagedDevice = helper.GetInt("Managed", (int)0);
            device.OperatingSystem = helper.GetEnum<Mobile.Public.Device.OperatingSystems>("OSType", Mobile.Public.Device.OperatingSystems.Unknown, true);

            return device;
        }

        /// <summary>
        /// Gets the computer idn of a device based on the device id
        /// </summary>
        public int GetComputerIdnForDevice(string deviceId)
        {
            // Returns Computer_Idn for a Computer.DeviceId, or -1 when no row exists.
            int computerIdn = -1;
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                DataRow row = db.ExecuteRow("SELECT Computer_Idn" +
                                                    "	FROM Computer WHERE DeviceId = ?",
                                          deviceId);
                if (row != null)
                {
                    DataRowHelper helper = new DataRowHelper(row);

                    computerIdn = helper.GetInt("Computer_Idn", -1);
                }
            }

            return computerIdn;
        }

        /// <summary>
        /// Gets the computer idn of a mobile agent device based on the device id
        /// </summary>
        public int GetComputerIdnForMobileAgentDevice(string deviceId)
        {
            // Returns the Computer_Idn of a device whose attribute-row DeviceId matches and whose
            // ScanType is "Mobile Agent", the same text ExecuteDeviceUIDataQuery tests; it returns
            // -1 when nothing matches.
            int computerIdn = -1;
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                DataRow row = db.ExecuteRow(@"SELECT mda.Computer_Idn
						    FROM Computer, MobileDeviceAttributes mda WHERE Computer.Computer_Idn = mda.Computer_Idn AND mda.DeviceId = ? AND ScanType = ?", deviceId, "Mobile Agent");
                if (row != null)
                {
                    DataRowHelper helper = new DataRowHelper(row);

                    computerIdn = helper.GetInt("Computer_Idn", -1);
                }
            }

            return computerIdn;
        }

        private void FixupDomainOwner(ref string owner, ref string domain)
        {
            domain = owner.Substring(0, owner.IndexOf('\\'));
            owner = owner.Substring(owner.IndexOf('\\') + 1);
        }

        /// <summary>
        /// Reads PrimaryOwner and DomainName for a Computer.DeviceId. Both outs start as empty
        /// strings, and any exception is swallowed and reported as false.
        /// </summary>
        public bool GetUserForDevice(string deviceId, out string primaryOwner, out string domain)
        {
            bool gotUser = false;
            primaryOwner = string.Empty;
            domain = string.Empty;
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                try
                {
                    DataRow row = db.ExecuteRow("SELECT PrimaryOwner, DomainName FROM Computer WHERE DeviceId = ?",
                                          deviceId);
                    if (row != null)
                    {
                        DataRowHelper helper = new DataRowHelper(row);

                        primaryOwner = helper.GetString("PrimaryOwner", null);
                        domain = helper.GetString("DomainName", string.Empty);
                        // the database is case insensitive, for this check we will assume a '\' in the owner field
                        //  says there is a domain in the owner, like "domain\user".
                        //  pull out the domain and relegate the remainder to the owner field
                        if (primaryOwner.Contains('\\'))
                        {
                            // The Contains check above uses a char argument, which on .NET
                            // Framework resolves to LINQ's Enumerable.Contains over the string's
                            // characters through the System.Linq import. When it matches, the
                            // domain split from the owner replaces the DomainName value read from
                            // the row.
                            FixupDomainOwner(ref primaryOwner, ref domain);
                        }
                        // true only means a row was found; the owner and domain may still be
                        // empty.
                        gotUser = true;
                    }
                }
                catch
                {
                }
            }
            return gotUser;
        }
    }
}
