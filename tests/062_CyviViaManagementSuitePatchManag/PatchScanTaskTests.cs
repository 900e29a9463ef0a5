using System;
using System.IO;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.PatchBiz.Business;
using Xunit;
using Xunit.Abstractions;

namespace Tests.PatchManagement
{
    /// <summary>Needs the database of db/start-database.sh; the task runs through the example task host.</summary>
    [Collection("SuiteDatabase")]
    public class PatchScanTaskTests
    {
        private readonly ITestOutputHelper _log;
        public PatchScanTaskTests(ITestOutputHelper log) { _log = log; }

        private static object Machine(int task, int computer, string column)
        {
            return DB.db.ExecuteScalarP("SELECT " + column + " FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND COMPUTER_IDN = ?", task, computer);
        }

        [Fact]
        public void AVulnerabilityScanRunsOnTheReachedTargetAndFailsTheOther()
        {
            int task = ScheduleTasks.ScheduleVulscanTask("Scan062-" + Guid.NewGuid().ToString("N").Substring(0, 8), false, false, true, true, false, true, 0, false, 0, 1);
            int here = Tests.SoftwareDistributionTaskHandler.TaskHandlerTests.NewDevice("Microsoft Windows XP", "127.0.0.1");
            int away = Tests.SoftwareDistributionTaskHandler.TaskHandlerTests.NewDevice("Microsoft Windows XP", "192.0.2.10");
            TaskApi api = new TaskApi();
            api.AddMachineToTaskWithObjid(task, here);
            api.AddMachineToTaskWithObjid(task, away);

            StringWriter output = new StringWriter();
            int status = ScheduledTaskHandler.Program.Run(task, output);
            _log.WriteLine(output.ToString());

            Assert.True(status >= 0);
            // The scanner ran on this machine; its exit code is the machine's return code.
            Assert.Equal((int)CyviVia.ManagementSuite.TaskHandler.LDTaskStatus.LDTASK_COMPLETE, Convert.ToInt32(Machine(task, here, "MAC_STATUS")));
            Assert.Contains("PatchManagementTaskHandler", output.ToString());
            // The other's agent does not answer: an error with the handler's code.
            Assert.Equal((int)CyviVia.ManagementSuite.TaskHandler.LDTaskStatus.LDTASK_ERROR, Convert.ToInt32(Machine(task, away, "MAC_STATUS")));
            Assert.Equal(1234, Convert.ToInt32(Machine(task, away, "MAC_RETCODE")));
        }
    }
}
