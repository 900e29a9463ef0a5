/*
 * Builds a TaskPolicy from the one row the software-distribution policy statement returns for a
 * task. The package guid comes from the LegacyApmGuid column, and when that is missing or blank it
 * is made from the package id instead.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
    using System;
    using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
    using CyviVia.ManagementSuite.Database;
    using System.Data;
    using CyviVia.ManagementSuite.Database.Tasks;

    public class TaskPolicyInfo
    {
        public static string GetPackageGuid(DataRow row)
        {
            string packageGuid = "";
            // A missing column throws here and is ignored. A null value becomes an empty string
            // after ToString, and both lead to the fallback below.
            try
            {
                packageGuid = row["LegacyApmGuid"].ToString().Trim();
            }
            catch 
            { 
                // not found, ignore
            }

            if (packageGuid.Length == 0)
            {
                // Example: PACKAGE_IDN 42 gives "{Package-42}".
                packageGuid = "{Package-" + row["PACKAGE_IDN"].ToString().Trim() + "}";
            }

            return packageGuid;
        }

        public static TaskPolicy GetTaskPolicyFormSWDInfo(CyviViaDatabase database, int taskId)
        {
            DataRow dr = database.ExecuteRowP(SqlLibrary.Get(database, Sql.SWDTaskPolicyInfo), taskId.ToString());
            // No row for the task id returns null rather than an empty policy.
            if (null == dr)
            {
                return null;
            }

            TaskPolicy taskPolicy = new TaskPolicy();
            taskPolicy.taskId = RowUtility.Int32(dr, "LD_TASK_IDN");
            taskPolicy.policyName = RowUtility.String(dr, "NAME");
            taskPolicy.policyDescription = RowUtility.String(dr, "DESCRIPTION");
            taskPolicy.guid = GetPackageGuid(dr);
            taskPolicy.legacyCmdLine = RowUtility.String(dr, "LegacyApmCmdLine");
            taskPolicy.fullPath = RowUtility.String(dr, "FULL_PATH");
            taskPolicy.hash = RowUtility.String(dr, "HASH");
            taskPolicy.apmType = RowUtility.Int32(dr, "APMType");
            taskPolicy.apmFrequency = RowUtility.Int32(dr, "APMFrequency");
            taskPolicy.apmPeriod = RowUtility.Int32(dr, "APMPeriodicPeriod");
            return taskPolicy;
        }
    }
}
