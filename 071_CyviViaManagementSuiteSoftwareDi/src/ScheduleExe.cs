/*
 * Holds the names used to look up task handlers in the snapin table, and finds the Software
 * Distribution handler's exeid, registering the handler on the way when the first lookup calls for
 * it.
 */
using System;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;


namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
    public class ScheduleExe
    {
        public const string ClientCfgExeName = "Agent Configuration";
        public const string AdvanceAgentExeName = "Advance Agent";
        /// <summary>
        /// This is the only name the method below looks up and registers.
        /// </summary>
        public const string SoftwareDistributionExeName = "Software Distribution";
        public const string SecurityAndPatchManagerExeName = "Update Vulnerability Information";
        public const string CustjobExeName = "Execute INI Script";
        public const string UDDExeName = "Unmanaged Device Discovery";
        public const string PatchExeName = "Patch Management";
        public const string ServerProvisioning = "Server Provisioning";
        public const string AlertingExeName = "Alert Sync";
        public const string CompositeOperationExeName = "Composite Task";
        public const string DeployPowerPolicyExeName = "Deploy Power Policy";
        public const string PWMRemoteWakeupExeName = "PWM Remote Wakeup";
        public const string PWMTurnonProcessExeName = "PWM TurnOn process";
        public const string CollectClientUsageInfoExeName = "Collect Client Usage Info";

		public const string DisablePowerManagementExeName = "Disable Power Management";
		public const string PublishReportExeName = "PublishReport";
        public const string ThinkManagementSMC = "TCM";
        /// <summary>
        /// This is the name of the executable that handles managing Local user and Group
        /// </summary>
        public const string ManageLocalUserAndGroup = "Set User Password For MultiMachines";
        /// <summary>
        /// Get the Software Distribution Task handler id as registered in the snapin table
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns>snapin_data.exeid</returns>
        public static int SoftwareDistributionExeId(String connectionString)
        {
            DatabaseProvider provider = new DatabaseProvider(connectionString);

            SNAPIN_DATA swdExeData = new SNAPIN_DATA();


            // The database is opened from a new provider for this call and disposed before the id
            // is returned.
            using (CyviViaDatabase database = provider.Database)
            {
                swdExeData = Schedule.FindSnapin(database, SoftwareDistributionExeName);

                // Registration runs only when the first lookup finds no handler (an exeid of zero).
                if (0 >= swdExeData.exeid)
                {
                    Schedule.RegisterTaskSnapin(database, SoftwareDistributionExeName, "ScheduledTaskHandler.exe", "{AADE4449-9843-4f47-B2CB-BF2FDBB3A9C2}");
                }

                // Looks up again so the returned id reflects the snapin table after any
                // registration.
                swdExeData = Schedule.FindSnapin(database, SoftwareDistributionExeName);
            }

            return (swdExeData.exeid);
        }

    }
}
