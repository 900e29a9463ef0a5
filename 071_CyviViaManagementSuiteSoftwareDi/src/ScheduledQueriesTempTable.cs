/*
 * Keeps a task's stored target list in step with a fresh set of target ids, then uses that stored
 * list to add, drop and re-label the machines and directory objects linked to the task.
 * UpdateTargets loads the stored ids for one query type and query id, splits them into ids to
 * delete and ids to add, and writes both in batches. Every public method opens its own database
 * from the shared provider and disposes it when done. The statements take positional parameters,
 * so each argument list must match its statement text in order. The two-statement delete and
 * remove methods always run in a fixed order, and the first statement takes one more task id than
 * the second.
 */
using System;
using System.Data;
using System.Collections;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
    /// <summary>
    /// ScheduledQueriesTempTable abstracts access to the ScheduledQueriesTempTable
    /// </summary>
    public class ScheduledQueriesTempTable
    {
        /// <summary>
        /// Created once in the constructor. Each public method takes a fresh Database from it
        /// inside a using block, so no connection outlives a call.
        /// </summary>
        private DatabaseProvider _provider;

        protected DatabaseProvider Provider
        {
            get
            {
                return _provider;
            }
        }

        public ScheduledQueriesTempTable( string connectionString )
        {
            _provider = new DatabaseProvider(connectionString);
        }

        /// <summary>
        /// Returns the Target_Idn values as boxed ints in the order the select returns them. When
        /// no rows match it returns an empty list, never null, so callers can search and remove
        /// without a null check.
        /// </summary>
        protected ArrayList LoadTargets(CyviViaDatabase database, int queryType, int queryIdn)
        {
            DataTable rows = database.ExecuteDataTableP(SqlLibrary.Get(database, Sql.SelectScheduledQueriesTargets),
                queryType.ToString(),
                queryIdn.ToString());

            if (rows == null || rows.Rows == null || rows.Rows.Count == 0)
                return new ArrayList();

            ArrayList list = new ArrayList();
            foreach (DataRow row in rows.Rows)
                list.Add(Convert.ToInt32(row["Target_Idn"]));

            return list;
        }

        protected void DeleteTargets(CyviViaDatabase database, int queryType, int queryIdn, ArrayList targetIds)
        {
            // The limit applies to the character length of the id text, not to the number of ids.
            // With five-digit ids (six characters each, comma included), the text passes 1024
            // after 171 ids and that batch is sent.
            int batchCount = 1024;
            string deleteStatement = SqlLibrary.Get(database, Sql.DeleteScheduledQueriesTemp);
            string targetIdList = "";
            // The query type and id are the only bound parameters, and each batch reuses them. The
            // ids themselves are formatted into the statement's placeholder as literal text.
            object[] parameters = { queryType.ToString(), queryIdn.ToString() };

            foreach (int targetId in targetIds)
            {
                targetIdList = targetIdList + targetId.ToString() + ",";

                // TrimEnd drops the trailing comma before the list goes into the statement.
                // Clearing the text afterwards starts the next batch empty.
                if (targetIdList.Length > batchCount)
                {
                    database.ExecuteNonQueryP(
                        string.Format(deleteStatement, targetIdList.TrimEnd(new char[] { ',' })),
                        parameters);
                    targetIdList = "";
                }
            }

            // Sends whatever is left after the last full batch. An empty id list builds no text,
            // so no delete runs.
            if (targetIdList.Length > 0)
            {
                database.ExecuteNonQueryP(
                    string.Format(deleteStatement, targetIdList.TrimEnd(new char[] { ',' })),
                    parameters);
            }
        }

        protected void AddTargets(CyviViaDatabase database, int queryType, int queryIdn, ArrayList targetIds)
        {
            int batchCount = 0;
            // Fifty insert statements are joined with semicolons into one command. Each target
            // adds three parameters, so a full batch binds 150 values in the same order as the
            // repeated statements.
            int batchSize = 50;
            string insertStatement = SqlLibrary.Get(database, Sql.InsertScheduledQueriesTemp);
            string completeInsert = "";
            ArrayList parameters = new ArrayList();

            foreach (int targetId in targetIds)
            {
                parameters.Add(targetId.ToString());
                parameters.Add(queryType.ToString());
                parameters.Add(queryIdn.ToString());

                // On Oracle the statements are not joined. Each target is inserted on its own with
                // its three parameters, and the list is cleared before the next one.
                if (database.IsOracle)
                {
                    database.ExecuteNonQueryP(insertStatement, (object[])parameters.ToArray(typeof(object)));
                    parameters.Clear();
                    continue;
                }

                completeInsert = completeInsert + insertStatement + ";";
                batchCount++;

                if (batchCount >= batchSize)
                {
                    database.ExecuteNonQueryP(completeInsert, (object[])parameters.ToArray(typeof(object)));
                    completeInsert = "";
                    parameters.Clear();
                    batchCount = 0;
                }
            }

            // An empty list, or one that ended exactly on a batch boundary, leaves nothing to
            // send.
            if (completeInsert.Length == 0)
                return;

            database.ExecuteNonQueryP(completeInsert, (object[])parameters.ToArray(typeof(object)));
        }

        public void UpdateTargets(int[] targetIds, int queryType, int queryIdn)
        {
            using (CyviViaDatabase db = Provider.Database)
            {
                // BinarySearch below only gives right answers if this list is in ascending order,
                // which depends on the order of the select.
                ArrayList existingTargetIdList = LoadTargets(db, queryType, queryIdn);
                ArrayList newTargetIdList = new ArrayList();

                if (targetIds != null)
                {
                    foreach (int targetId in targetIds)
                    {
                        // A match is removed from the stored list so that only stale ids remain.
                        // Ids not found are new. Example: stored [1,3,5] and input [3,4] delete 1
                        // and 5 and add 4. Null input deletes every stored id.
                        int targetIndex = existingTargetIdList.BinarySearch(targetId);
                        if (targetIndex < 0)
                            newTargetIdList.Add(targetId);
                        else
                            existingTargetIdList.RemoveAt(targetIndex);
                    }
                }

                // Deletes run before inserts, on the same open database.
                DeleteTargets(db, queryType, queryIdn, existingTargetIdList);
                AddTargets(db, queryType, queryIdn, newTargetIdList);
            }
        }

        public void MarkMachinesAsStatusOnly(int taskId, int statusOnlyType, int singleTargetType, int dbQueryType, int deviceGroupType)
        {
            using (CyviViaDatabase db = Provider.Database)
            {
                // Positional parameters. The task id appears three times and the status-only type
                // twice, matching the places the statement uses them.
                db.ExecuteNonQueryP(SqlLibrary.Get(db, Sql.UpdateStatusOnlyMachines),
                    statusOnlyType.ToString(),
                    taskId.ToString(),
                    taskId.ToString(),
                    statusOnlyType.ToString(),
                    singleTargetType.ToString(),
                    taskId.ToString(),
                    dbQueryType.ToString(),
                    deviceGroupType.ToString());
            }
        }

        public void DeletePreviouslyTargetedMachines(int taskId, int statusOnlyType, int singleTargetType, int dbQueryType, int deviceGroupType)
        {
            using (CyviViaDatabase db = Provider.Database)
            {
                // delete the log entries first.
                db.ExecuteNonQueryP(SqlLibrary.Get(db, Sql.DeletePreviouslyTargetedMachineLogs),
                    taskId.ToString(),
                    statusOnlyType.ToString(),
                    singleTargetType.ToString(),
                    taskId.ToString(),
                    taskId.ToString(),
                    dbQueryType.ToString(),
                    deviceGroupType.ToString());

                // delete the taskmachine entries
                db.ExecuteNonQueryP(SqlLibrary.Get(db, Sql.DeletePreviouslyTargetedMachines),
                    statusOnlyType.ToString(),
                    singleTargetType.ToString(),
                    taskId.ToString(),
                    taskId.ToString(),
                    dbQueryType.ToString(),
                    deviceGroupType.ToString());
            }
        }

        public void InsertNewlyTargetedMachines(int taskId, int dbQueryType, int deviceGroupType)
        {
            using (CyviViaDatabase db = Provider.Database)
            {
                // Rows that exist for the task but are not yet linked to it. The loop below
                // depends on rows for the same TARGET_IDN arriving next to each other.
                DataTable dt = db.ExecuteDataTableP(SqlLibrary.Get(db, Sql.SelectldTaskMachineWhereNotInScheduledQueriesTemp),
                    taskId.ToString(),
                    dbQueryType.ToString(),
                    deviceGroupType.ToString(),
                    taskId.ToString());
                // Starting at 0 means a first row whose TARGET_IDN is 0 counts as already seen.
                int previousTargetIdn = 0;
                foreach (DataRow row in dt.Rows)
                {
                    int targetIdn = Convert.ToInt32(row["TARGET_IDN"]);
                    // Only repeats in a row are skipped. Example: targets 7, 7, 9 insert 7 once
                    // and 9 once, but 7, 9, 7 would insert 7 twice.
                    if (targetIdn != previousTargetIdn)
                    {
                        // Unlike most calls here, these values are passed as ints rather than
                        // strings.
                        db.ExecuteNonQueryP(SqlLibrary.Get(db, Sql.InsertTaskMachine),
                            taskId,
                            targetIdn,
                            Convert.ToInt32(row["QUERY_TYPE"]),
                            Convert.ToInt32(row["QUERY_IDN"]));
                        previousTargetIdn = targetIdn;
                    }
                }
            }
        }

        public void UpdateSourceTypeAsNeeded( int taskId, int statusOnlyType, int singleTargetType, int dbQueryType, int deviceGroupType )
        {
            using (CyviViaDatabase db = Provider.Database)
            {
                // Selects stored targets for the task that need their query type and query id
                // rewritten. The task id is bound twice, as the statement expects.
                DataTable targetInfo = db.ExecuteDataTableP(SqlLibrary.Get(db, Sql.SelectScheduledQueriesTemp),
                    dbQueryType.ToString(),
                    deviceGroupType.ToString(),
                    taskId.ToString(),
                    statusOnlyType.ToString(),
                    singleTargetType.ToString(),
                    taskId.ToString());

                // update the ones being re-targeted
                foreach (DataRow row in targetInfo.Rows)
                {
                    // Rewrites one target's query type and id for this task, taking the values
                    // from the selected row.
                    db.ExecuteNonQueryP(SqlLibrary.Get(db, Sql.UpdatePreviouslyTargetedMachines),
                        row["QUERY_TYPE"].ToString(),
                        Convert.ToInt32(row["QUERY_IDN"]).ToString(),
                        row["TARGET_IDN"].ToString(),
                        taskId.ToString());
                }
            }
        }

        public void DeletePreviouslyTargetedLDAPObjects(int taskId, int singleTarget, int ldapQueryType)
        {
            using (CyviViaDatabase database = Provider.Database)
            {
                // The computer-row delete takes a leading task id that the object delete after it
                // does not.
                database.ExecuteNonQueryP(SqlLibrary.Get(database, Sql.DeleteComputerOfPreviouslyTargetedLdapObjects),
                    taskId.ToString(), singleTarget.ToString(), taskId.ToString(), taskId.ToString(), ldapQueryType.ToString());
                database.ExecuteNonQueryP(SqlLibrary.Get(database, Sql.DeletePreviouslyTargetedLdapObjects),
                    singleTarget.ToString(), taskId.ToString(), taskId.ToString(), ldapQueryType.ToString());
            }
        }

        public void InsertNewlyTargetedLDAPObjects(int taskId, int ldapQueryType)
        {
            using (CyviViaDatabase database = Provider.Database)
            {
                DataTable dataTable = database.ExecuteDataTableP(SqlLibrary.Get(database, Sql.SelectLdapObjectsNotInScheduledQueriesTemp),
                    taskId, ldapQueryType, taskId);
                // Same skip-repeats-in-a-row rule as InsertNewlyTargetedMachines, so rows must be
                // grouped by TARGET_IDN, and an id of 0 on the first row is skipped.
                int previousObjectIdn = 0;
                foreach (DataRow row in dataTable.Rows)
                {
                    int objectIdn = Convert.ToInt32(row["TARGET_IDN"]);
                    if (objectIdn != previousObjectIdn)
                    {
                        object[] param = new object[]{objectIdn.ToString(),
                            taskId.ToString(),
                            Convert.ToInt32(row["QUERY_TYPE"]).ToString(), 
                            Convert.ToInt32(row["QUERY_IDN"]).ToString()};
                        database.ExecuteNonQueryP(SqlLibrary.Get(database, Sql.InsertLdapObject), param);
                        previousObjectIdn = objectIdn;
                    }
                }
            }
        }

        public void UpdateLDAPSourceTypeAsNeeded(int taskId, int singleTargetType, int ldapQueryType)
        {
            using (CyviViaDatabase database = Provider.Database)
            {
                DataTable dataTable = database.ExecuteDataTableP(SqlLibrary.Get(database, Sql.ScheduledQueryLdapObjectToUpdate),
                    ldapQueryType, taskId, singleTargetType, taskId);

                // A null table or row collection ends the method without any update.
                if (dataTable == null || dataTable.Rows == null)
                    return;

                foreach (DataRow row in dataTable.Rows)
                {
                    database.ExecuteNonQueryP(SqlLibrary.Get(database, Sql.UpdatePreviouslyTargetedLdapObjects),
                        Convert.ToInt32(row["QUERY_TYPE"]), Convert.ToInt32(row["QUERY_IDN"]),
                        Convert.ToInt32(row["TARGET_IDN"]), taskId);
                }
            }
        }

        public void RemoveUnlinkedStatusOnlyMachines(int taskId, int statusOnlyType)
        {
            using (CyviViaDatabase database = Provider.Database)
            {
                // The log statement runs first and takes one more task id than the machine
                // statement.
                database.ExecuteNonQueryP(SqlLibrary.Get(database, Sql.RemoveUnlinkedSatusOnlyMachineLogs),
                    taskId, taskId, statusOnlyType.ToString(), taskId);
                database.ExecuteNonQueryP(SqlLibrary.Get(database, Sql.RemoveUnlinkedStatusOnlyMachines),
                    taskId, statusOnlyType.ToString(), taskId);
            }
        }
    }
}
