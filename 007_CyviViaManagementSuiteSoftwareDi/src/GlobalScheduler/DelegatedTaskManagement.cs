/*
 * Exposes a static update of a delegated task's schedule and package details by passing every
 * argument unchanged to the data layer.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Business.GlobalScheduler
{
    public class DelegatedTaskManagement
    {
        /// <summary>
        /// Returns whatever the data-layer update returns; no argument is checked here.
        /// </summary>
        public static bool UpdateDelegatedTask(string connectionString, int ApmFrequency, int ApmPeriodicPeriod, int ApmType, string PackageApmGuid, string PackageDescription, string PackageName, string PackagePrimaryFile, string PackagePrimaryFileHash, int PackageType, int nDelegatedTaskID)
        {
            return CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks.DelegatedTask.UpdateDelegatedTask(connectionString, ApmFrequency, ApmPeriodicPeriod, ApmType, PackageApmGuid, PackageDescription, PackageName, PackagePrimaryFile, PackagePrimaryFileHash, PackageType, nDelegatedTaskID);
        }

        public DelegatedTaskManagement()
        {
        }
    }
}
