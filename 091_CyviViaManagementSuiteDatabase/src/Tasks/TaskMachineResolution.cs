/*
 * Records which device a directory (LDAP) target of a task resolved to: one LD_LDAP_TARGETS row
 * per task, directory object and device. The object's row without a device takes the first
 * device; further devices get rows of their own. A device that reports status for a task it was
 * not resolved to (a query or device-group target) gets a status-only task machine row.
 */
using System;

namespace CyviVia.ManagementSuite.Database.Tasks
{
    public class TaskMachineResolution
    {
        public bool InsertResolvedMachine(int apmPolicyUsersIdn, int computerIdn, int taskId)
        {
            return InsertResolvedMachine(CyviViaDatabase.Get(), apmPolicyUsersIdn, computerIdn, taskId);
        }

        public bool InsertResolvedMachine(CyviViaDatabase database, int apmPolicyUsersIdn, int computerIdn, int taskId)
        {
            try
            {
                int resolved = database.ExecuteScalarP("SELECT COUNT(*) FROM LD_LDAP_TARGETS WHERE LD_TASK_IDN = ? AND APM_POLICY_USERS_IDN = ? AND COMPUTER_IDN = ?", taskId, apmPolicyUsersIdn, computerIdn);
                if (resolved > 0)
                {
                    return true;
                }

                int updated = database.ExecuteNonQueryP("UPDATE LD_LDAP_TARGETS SET COMPUTER_IDN = ? WHERE LD_TASK_IDN = ? AND APM_POLICY_USERS_IDN = ? AND COMPUTER_IDN IS NULL", computerIdn, taskId, apmPolicyUsersIdn);
                if (updated == 0)
                {
                    database.ExecuteNonQueryP("INSERT INTO LD_LDAP_TARGETS (LD_TASK_IDN, APM_POLICY_USERS_IDN, COMPUTER_IDN) VALUES (?, ?, ?)", taskId, apmPolicyUsersIdn, computerIdn);
                }
                return true;
            }
            catch (Exception e)
            {
                RollingLog.Log(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// True when the device already has a task machine row for the task.
        /// </summary>
        public bool IsMachineResolved(int computerIdn, int taskId)
        {
            return CyviViaDatabase.Get().ExecuteScalarP("SELECT COUNT(*) FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND COMPUTER_IDN = ?", taskId, computerIdn) > 0;
        }

        public bool InsertStatusOnlyTaskMachine(int computerIdn, int taskId)
        {
            try
            {
                TaskMachine.AddComputersToTask(CyviViaDatabase.Get(), taskId, new int[] { computerIdn }, (int)TaskMachine.TargetSourceType.StatusOnly, 0);
                return true;
            }
            catch (Exception e)
            {
                RollingLog.Log(e.ToString());
                return false;
            }
        }
    }
}
