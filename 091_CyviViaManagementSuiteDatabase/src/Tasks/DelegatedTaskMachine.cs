/*
 * Writes one machine's status and return code for a delegated task into DelegatedStatus, updating
 * the row for that task and computer if one exists and inserting it otherwise, inside a
 * transaction on the given database.
 */
using System;


namespace CyviVia.ManagementSuite.Database.Tasks
{
    /// <summary>
    /// Used to ease the transition from using the DelegatedTaskMachine.ds to DelegatedStatus table.
    /// </summary>
    public class DelegatedTaskMachine
    {
        public static void SetDelegatedTaskMachineStatus(CyviViaDatabase database, int delegatedTaskId, int computerId, int status, int retcode)
        {
            // The lookup and the write share one transaction, which is rolled back and the
            // exception rethrown on any failure.
            database.BeginTransaction();
            try
            {
                // This order matches both the update's SET then WHERE placeholders and the
                // insert's column list, so one array serves both statements.
                string[] updateParameters =
                {
                 status.ToString(),
               retcode.ToString(),
               delegatedTaskId.ToString(),
               computerId.ToString()
               };

                string[] insertUpdateParameters =
                { 
                    delegatedTaskId.ToString(), 
                    computerId.ToString() 
                   };
                // first look for an existing task machine record.
                int delegatedTaskMachineId = database.ExecuteScalarP(sqlFindDelegatedStatus, -1, insertUpdateParameters);
                // Only a positive id counts as an existing row; any other result leads to an
                // insert.
                if (delegatedTaskMachineId > 0)
                {
                    database.ExecuteNonQueryP(sqlUpdateDelegatedStatus, updateParameters);
                }
                else
                {
                    // insert if there was none to update
                    database.ExecuteNonQueryP(sqlInsertDelegatedStatus, updateParameters);
                }

                // end of transaction
                database.CommitTransaction();
            }
            catch (Exception ex)
            {
                database.RollbackTransaction();
                throw ex;
            }
        }

        protected static string sqlInsertDelegatedStatus = "insert into DelegatedStatus ( MachineStatus, MachineRetcode, DelegatedTask_Idn, Computer_Idn) values ( ?, ?, ?, ?)";

        protected static string sqlUpdateDelegatedStatus = "update DelegatedStatus set MachineStatus = ?, MachineRetcode = ? where DelegatedTask_Idn = ? and Computer_IDN = ?";

        /// <summary>
        /// Returns the row id used to choose between the update and the insert.
        /// </summary>
        protected static string sqlFindDelegatedStatus = "select DelegatedStatus_Idn from DelegatedStatus where DelegatedTask_Idn = ? and Computer_Idn = ?";


    }
}
