/*
 * The scheduler's view of the task table: the next task due to run and the reschedule stamp.
 * A task is due when it waits (or is set to run now) and its start time has come; the earliest
 * start goes first.
 */
using System;
using System.Data;

namespace CyviVia.ManagementSuite.Database.Tasks
{
    public class SchedulerTasks
    {
        public static bool FindReadyTask(CyviViaDatabase database, ref JOBDATA jobData)
        {
            string sql = "SELECT T.LD_TASK_IDN, T.TIMES_TRIED, T.TASK_WAKE_MACHINES, T.SYNCENABLED, E.EXE_UNC " +
                         "FROM LD_TASK T, LD_TASK_CONFIG C, LD_SCHEDULE_EXE E " +
                         "WHERE T.LD_TASK_CONFIG_IDN = C.LD_TASK_CONFIG_IDN AND C.LD_SCHEDULE_EXE_IDN = E.LD_SCHEDULE_EXE_IDN " +
                         "AND T.TASK_STATUS IN (?, ?) AND T.NEXT_START <= ? ORDER BY T.NEXT_START, T.LD_TASK_IDN";
            DataRow row = database.ExecuteRowP(sql, (int)STATUS.WAITING, (int)STATUS.DO_NOW, database.DatabaseDateNow);
            if (row == null)
            {
                return false;
            }

            jobData.taskid = Convert.ToInt32(row["LD_TASK_IDN"]);
            jobData.timesTried = RowUtility.Int32(row, "TIMES_TRIED");
            jobData.wakeMachines = RowUtility.Int32(row, "TASK_WAKE_MACHINES");
            jobData.exeUnc = RowUtility.String(row, "EXE_UNC").Trim();
            jobData.bHasQueryTargets = Task.QueryTargetCount(database, jobData.taskid) > 0 ? 1 : 0;
            jobData.bHasLdapTargets = Task.LdapTargetCount(database, jobData.taskid) > 0 ? 1 : 0;
            jobData.bGlobalTask = RowUtility.Int32(row, "SYNCENABLED") != 0 ? 1 : 0;
            return true;
        }

        public static void SetLastRescheduleTimeToNow(CyviViaDatabase database, int taskId)
        {
            database.ExecuteNonQueryP(TasksSql.SetLastRestartTimeForTask, Database.DateTimeToTimeT(DateTime.Now), taskId);
        }
    }
}
