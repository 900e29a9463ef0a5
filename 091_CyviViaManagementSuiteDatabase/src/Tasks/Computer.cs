/*
 * Deletes devices whose IDs come from the first column of a SQL query. One helper builds the query
 * for unmanaged devices attached to a single task and to no other task. The query runs with
 * positional parameters when they are given and as plain SQL otherwise. The collected IDs then go
 * to the data layer's DeleteDevices in a single batch.
 */
using System;
using System.Collections;
using System.Data;


namespace CyviVia.ManagementSuite.Database.Tasks
{
	public class Computer
	{
        public static void DeleteUddMachines(CyviViaDatabase database, int taskId)
        {
            // Get all the computers that are unmanaged devices
            // in this view and are not in other views.
            string sql = string.Format(@"select C.COMPUTER_IDN from COMPUTER C, LD_TASK_MACHINE TM where TM.LD_TASK_IDN = ?" +
                " and C.SCANTYPE = ? and C.COMPUTER_IDN = TM.COMPUTER_IDN and C.COMPUTER_IDN not in (select COMPUTER_IDN from LD_TASK_MACHINE where LD_TASK_IDN != ?) ");
            // The three ? markers bind in order to the task ID, the scan type text and the task ID
            // again for the not-in subquery, so a device that also appears under any other task is
            // kept.
            DeleteComputersInSQL(database, sql, new Object[] {taskId, "Unmanaged Device".ToString(), taskId});
        }
        /// <summary>
        /// Deletes all the devices in the passed in sql. The Devices should be the first column in the data..
        /// </summary>
        public static void DeleteComputersInSQL(CyviViaDatabase database, string sql)
        {
            DeleteComputersInSQL(database, sql, null);
        }
        /// <summary>
        /// Deletes all the devices in the passed in sql. The Devices should be the first column in the data..
        /// </summary>
        public static void DeleteComputersInSQL(CyviViaDatabase database, string sql, params object[] parameters)
        {
            DataTable dt = new DataTable();
            ArrayList devices = new ArrayList();
            if (parameters != null)
                dt = database.ExecuteDataTableP(sql, parameters);
            else
                dt = database.ExecuteDataTable(sql);

            foreach (DataRow row in dt.Rows)
            {
                // Columns after the first are ignored, and duplicate IDs in the result are passed
                // on as they are.
                devices.Add(row[0]);
            }

            // An empty query result skips the data-layer call entirely.
            if (devices.Count > 0)
            {
                // The IDs are handed over as one object-typed array passed by ref.
                object devices_ = devices.ToArray();
                database.IDal.DeleteDevices(database.ConnectionString, ref devices_);
            }
        }
	}
}
