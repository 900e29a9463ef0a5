/*
 * Keeps the per-computer status rows of delegated tasks. SetStatus writes one machine,
 * SetMachinesToWaiting resets existing machines or adds new ones in bulk, and
 * UpdateAllWorkingMachines changes many rows of a task in one statement. Each public method opens
 * its own database and disposes it. Bulk methods format comma-separated id lists into the SQL
 * text, at most _MaxIdListSize per statement, while single values are bound as OLE DB parameters.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Text;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks
{
	/// <summary>
	/// DelegatedMachine is a table object for the delegated status
	/// </summary>
	public class DelegatedMachine
	{
        /// <summary>
        /// Upper limit on ids per generated statement; 2500 ids go out as batches of 1000, 1000 and
        /// 500.
        /// </summary>
        protected static int _MaxIdListSize = 1000;

        public static DataTable LoadGSComputersByIds(string connectionString, int[] computerIds)
        {
            int estimatedSize = 8 * computerIds.Length;
            StringBuilder sIds = new StringBuilder(estimatedSize);
            foreach (int id in computerIds)
            {
                sIds.Append(id);
                sIds.Append(',');
            }
            DatabaseProvider dp = new DatabaseProvider(connectionString);
            using (CyviViaDatabase db = dp.Database)
            {
                string s = SqlLibrary.Get(db, Sql.GlobalSchedulerLoadMachines);
                string trimChars = ",";
                // Dropping the trailing comma turns "3,7," into "3,7" for the {0} slot. Unlike the
                // batched methods, the whole array goes into one statement.
                s = string.Format(s, sIds.ToString().TrimEnd(trimChars.ToCharArray()));
                return db.ExecuteDataTable(s);
            }
        }

        /// <summary>
        /// Builds parameters in the same order as the input, which must match the order of the ?
        /// marks. A DateTime is bound as DBTimeStamp, and everything else is bound as VarWChar
        /// sized to its string length.
        /// </summary>
        protected static ArrayList BuildOleDbParameters(object[] parameters)
        {
            ArrayList paramArray = new ArrayList();
			foreach( object p in parameters )
			{
                if ( p is DateTime )
                {
                    OleDbParameter op = new OleDbParameter( "Field", OleDbType.DBTimeStamp );
                    op.Value = p;
                    paramArray.Add(op);
                }
                else
                {
                    string s = p as String;
                    // A null element reaches p.ToString() and throws, so SetStatus needs a
                    // non-null customMessage.
                    if (null == s)
                        s = p.ToString();

                    OleDbParameter op = new OleDbParameter("Field", OleDbType.VarWChar, s.Length);
                    op.Value = s;
                    paramArray.Add(op);
                }
			}

            return paramArray;
        }

        public static void SetStatus(string connectionString, int delegatedTaskIdn, int computerIdn, int status, int retcode, DateTime statusTime, string customMessage, int ldapObjectIdn)
        {
            ArrayList prms = null;
            DatabaseProvider dp = new DatabaseProvider(connectionString);
            using (CyviViaDatabase db = dp.Database)
            {
                string sql = SqlLibrary.Get(db, Sql.FindDelegatedStatus);
                // The scalar is the id of an existing status row for this task and computer. Null
                // or zero means there is none, and the method inserts instead of updating.
                object o = db.ExecuteScalarP(sql, 0, delegatedTaskIdn.ToString(), computerIdn.ToString());
                int existingMachine = 0;
                if (null != o)
                {
                    existingMachine = Convert.ToInt32(o);
                }
                if (0 != existingMachine)
                {
                    // The found row id is bound last, after the five new values.
                    object[] p = { status, retcode, statusTime, customMessage, ldapObjectIdn, existingMachine };
                    prms = BuildOleDbParameters(p);
                    sql = SqlLibrary.Get(db, Sql.UpdateDelegatedStatus);
                    db.ExecuteNonQueryP(sql, prms.ToArray(typeof(object)));
                }
                else
                {
                    object[] p = { delegatedTaskIdn, computerIdn, status, retcode, statusTime, customMessage, ldapObjectIdn };
                    prms = BuildOleDbParameters(p);
                    sql = SqlLibrary.Get(db, Sql.InsertDelegatedStatus);
                    db.ExecuteNonQueryP(sql, prms.ToArray(typeof(object)));
                }
            }
        }

        // Given a list of id, return a string consisting of a portion of their id's and strip it from the list.
        // Returns false when there is nothing left to read so it can used directly by a while loop.
        // This is done to limit the size of the idString to avoid SQL query string size limitations.
        protected static bool ReadNextIdListFromArray(ref ArrayList list, ref string idString)
        {
            if (0 == list.Count)
                return false;

            int len = list.Count;
            // With 2300 ids, successive calls take 1000, 1000 and 300 from the front, and a fourth
            // call finds the list empty and returns false.
            if (len > _MaxIdListSize)
                len = _MaxIdListSize;

            int estimatedSize = 8 * len;
            StringBuilder sIds = new StringBuilder(estimatedSize);
            for (int j = 0; j < len; j++)
            {
                int id = Convert.ToInt32(list[j]);
                sIds.Append(id);
                sIds.Append(',');
            }
            string trimChars = ",";
            idString = sIds.ToString().TrimEnd(trimChars.ToCharArray());
            // Removing the consumed ids from the caller's list is what moves the while loops in
            // SetMachinesToWaiting forward.
            list.RemoveRange(0,len);
            return idString.Length > 0;
        }

		/// <summary>
		/// Creates the delegated status record in the database and sets the status to DELEGATED_TASK_MACHINE_STATUS_NOT_STARTED.
		/// </summary>
		/// <param name="delegatedTaskIdn">The task identifier.</param>
		/// <param name="computerIdns">An array of computer identifiers.</param>
        public static void SetMachinesToWaiting(string connectionString, int delegatedTaskIdn, int[] computerIdns)
        {
            DatabaseProvider dp = new DatabaseProvider(connectionString);
            using (CyviViaDatabase db = dp.Database)
            {
                ArrayList foundMachines = null;

                // Get a list of the machines currently in this task
                object[] prms = { delegatedTaskIdn.ToString() };
                DataTable dt = db.ExecuteDataTableP(SqlLibrary.Get(db, Sql.DelegatedStatusSelectComputers), prms);
                if (null == dt || null == dt.Rows || 0 == dt.Rows.Count)
                {
                    foundMachines = new ArrayList();
                }
                else
                {
                    foundMachines = new ArrayList(dt.Rows.Count);
                    foreach (DataRow row in dt.Rows)
                        foundMachines.Add(Convert.ToInt32(row["Computer_Idn"]));
                }

                // Split the machines into the ones that already exist in this task and the ones that are new
                ArrayList updateList = new ArrayList();
                ArrayList insertList = new ArrayList();
                foreach (int id in computerIdns)
                {
                    // BinarySearch gives correct answers only if the query returns Computer_Idn in
                    // ascending order. A negative index means the id was not found, so it goes to
                    // the insert list.
                    int index = foundMachines.BinarySearch(id);
                    if (0 <= index)
                        updateList.Add(id);
                    else
                        insertList.Add(id);
                }

                string sIds = "";
                string s = "";

                // Update the machines that already exist in this task
                prms = new object[] { "0", delegatedTaskIdn.ToString() };
                // The same two parameters are bound for every batch; only the formatted id list
                // changes.
                while (ReadNextIdListFromArray(ref updateList, ref sIds))
                {
                    s = string.Format(SqlLibrary.Get(db, Sql.DelegatedStatusUpdateMachineStatus), sIds);
                    db.ExecuteNonQueryP(s, prms);
                }

                // Insert the machines that do not yet exist in this task
                prms = new object[] { delegatedTaskIdn.ToString(), "0", "0", "", "0" };
                while (ReadNextIdListFromArray(ref insertList, ref sIds))
                {
                    s = string.Format(SqlLibrary.Get(db, Sql.DelegatedStatusMachineInsert), sIds);
                    db.ExecuteNonQueryP(s, prms);
                }
            }
        }

        public static void UpdateAllWorkingMachines(string connectionString, int delegatedTaskIdn, int status, int retcode)
        {
            DatabaseProvider dp = new DatabaseProvider(connectionString);
            using (CyviViaDatabase db = dp.Database)
            {
                object[] p = { status.ToString(), retcode.ToString(), delegatedTaskIdn.ToString(), "0", "1", "4" };
                // Status and return code come first, then the task id; the literal "0", "1" and
                // "4" are bound after them unchanged.
                db.ExecuteNonQueryP(SqlLibrary.Get(db, Sql.DelegatedStatusUpdateWorkingMachines), p);
            }
        }
	}
}
