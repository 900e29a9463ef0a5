using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Business.GlobalScheduler;
using CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks;
using Xunit;

namespace Tests.SoftwareDistributionBusiness
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class GlobalSchedulerTests
    {
        private static int DelegatedStatus(int delegatedTask, int computer)
        {
            return DB.db.ExecuteScalarP("SELECT MachineStatus FROM DelegatedStatus WHERE DelegatedTask_IDN = ? AND Computer_IDN = ?", delegatedTask, computer);
        }

        [Fact]
        public void TheSchedulersResultsAndCancelOfADelegatedTaskGoToItsDelegatedRows()
        {
            string d1, d2;
            int first = TaskTests.NewComputer(Tools.Unique("PC1"), out d1), second = TaskTests.NewComputer(Tools.Unique("PC2"), out d2);
            DelegatedTask delegated = DelegatedTask.Insert(DB.ConnectionString, Tools.Unique("ROLLUP"), 77, @"SUITE\admin", Tools.Unique("delegated"), "From the rollup core", false);
            int taskId = DelegatedTask.DelegatedTaskIdToTaskId(delegated.Id);
            GlobalSchedulerServerApi api = new GlobalSchedulerServerApi();

            Assert.True(api.SetTaskMachineStatus(DB.ConnectionString, taskId, first, (int)MACSTATUS.DONE, 0));
            Assert.True(api.SetTaskMachineStatus(DB.ConnectionString, taskId, second, (int)MACSTATUS.WORKING, 0));
            Assert.True(api.UpdateAllWorkingMachines(DB.ConnectionString, taskId, (int)MACSTATUS.FAILED, 5));
            Assert.Equal((int)MACSTATUS.DONE, DelegatedStatus(delegated.Id, first));
            Assert.Equal((int)MACSTATUS.FAILED, DelegatedStatus(delegated.Id, second));

            Assert.False(api.IsTaskCanceled(DB.ConnectionString, taskId));
            api.CancelTask(DB.ConnectionString, taskId);
            api.SetTaskStatus(DB.ConnectionString, taskId, (int)STATUS.DONEALL);
            Assert.True(api.IsTaskCanceled(DB.ConnectionString, taskId));
        }

        [Fact]
        public void ADeviceWithoutNetworkInventoryEndsTheRegistrationList()
        {
            string deviceId;
            int computer = TaskTests.NewComputer(Tools.Unique("PC"), out deviceId);
            GlobalSchedulerComputers computers = new GlobalSchedulerComputers();
            Assert.True(computers.LoadMachines(DB.ConnectionString, new[] { computer }));
            MACHINE_DATA machine;
            Assert.False(computers.GetNextMachine(out machine));
        }
    }
}
