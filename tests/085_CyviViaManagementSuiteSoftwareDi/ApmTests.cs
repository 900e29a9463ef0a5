using System;
using System.Collections.Generic;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.SWD.Package.Data;
using Xunit;

namespace Tests.SoftwareDistributionApm
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class ApmTests
    {
        internal class LogCallback : ITaskLogCallback
        {
            public readonly List<string> Logs = new List<string>();
            public void UpdateLogFile(int taskId, int computerId, string log) { Logs.Add(taskId + "/" + computerId + ":" + log); }
        }

        internal static string Unique(string prefix) { return prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>A device of the test's own: its id, and its device id in deviceId.</summary>
        internal static int NewComputer(out string deviceId)
        {
            deviceId = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
            return DB.db.ExecuteInsertP("Computer", new[] { "DeviceName", "DisplayName", "DeviceID" }, new object[] { Unique("PC"), "Display of " + deviceId, deviceId });
        }

        /// <summary>A console user who sees every device.</summary>
        internal static int NewOwner()
        {
            int owner = DB.db.ExecuteInsertP("ConsoleUser", new[] { "UserName" }, new object[] { Unique(@"SUITE\apm") });
            int scope = DB.db.ExecuteInsertP("Scope", new[] { "Name", "ScopeType" }, new object[] { Unique("all"), 1 });
            DB.db.ExecuteInsertP("ConsoleUserScope", new[] { "ConsoleUser_Idn", "Scope_Idn" }, new object[] { owner, scope });
            return owner;
        }

        internal static int NewTask(int owner, int packageId, STATUS status)
        {
            return DB.db.ExecuteInsertP("LD_TASK", new[] { "TASK_NAME", "PACKAGE_IDN", "TASK_STATUS", "CONSOLEUSER_IDN" }, new object[] { Unique("task"), packageId, (int)status, owner });
        }

        internal static EPackage NewPackage(int owner)
        {
            EPackage package = new EPackage { Name = Unique("pkg"), OwnerID = owner, Type = 1, PrimaryFile = "/srv/packages/" + Unique("setup") + ".msi" };
            package.SaveToDB();
            return package;
        }

        private static int MachineValue(string column, int task, int computer)
        {
            return DB.db.ExecuteScalarP("SELECT " + column + " FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND COMPUTER_IDN = ?", task, computer);
        }

        [Fact]
        public void APolicyResultFindsTheTasksOfItsPackageAndTheDelegatedOnes()
        {
            string deviceId;
            int computer = NewComputer(out deviceId);
            int owner = NewOwner();
            EPackage package = NewPackage(owner);
            int policy = NewTask(owner, package.ID, STATUS.STATUS_ACTIVE);
            TaskMachine.AddComputersToTask(DB.db, policy, new[] { computer });
            int delegated = DB.db.ExecuteInsertP("DelegatedTask", new[] { "PackageName", "TaskStatus" }, new object[] { package.Name, (int)STATUS.STATUS_ACTIVE });
            DB.db.ExecuteInsertP("DelegatedTaskMachines", new[] { "DelegatedTask_Idn", "Computer_Idn" }, new object[] { delegated, computer });
            DB.db.ExecuteInsertP("DelegatedStatus", new[] { "DelegatedTask_Idn", "Computer_Idn" }, new object[] { delegated, computer });
            LogCallback log = new LogCallback();

            Assert.True(new TargetedApmTasks().CommitSDStatus(0, package.ID, true, -5, deviceId, "", null, DateTime.Now.ToString(), "install log", log));

            Assert.Equal((int)MACSTATUS.FAILED, MachineValue("MAC_STATUS", policy, computer));
            Assert.Equal(-5, MachineValue("MAC_RETCODE", policy, computer));
            Assert.Equal(new[] { policy + "/" + computer + ":install log" }, log.Logs);
            Assert.Equal((int)STATUS.STATUS_ACTIVE, DB.db.ExecuteScalarP("SELECT TASK_STATUS FROM LD_TASK WHERE LD_TASK_IDN = ?", policy));
            Assert.Equal((int)MACSTATUS.FAILED, DB.db.ExecuteScalarP("SELECT MachineStatus FROM DelegatedStatus WHERE DelegatedTask_Idn = ?", delegated));
            Assert.Equal(-5, DB.db.ExecuteScalarP("SELECT MachineRetcode FROM DelegatedStatus WHERE DelegatedTask_Idn = ?", delegated));

            // A message with the status already stored changes the message only; an unknown device changes nothing.
            Assert.True(new TargetedApmTasks().CommitSDStatus(policy, package.ID, true, (int)MACSTATUS.FAILED, deviceId, "", "Retry after reboot", DateTime.Now.ToString(), "", null));
            Assert.Equal("Retry after reboot", DB.db.ExecuteDataTableP("SELECT CUSTOM_MESSAGE FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ?", policy).Rows[0][0]);
            Assert.False(new TargetedApmTasks().CommitSDStatus(policy, package.ID, true, 0, "{unknown}", "", "x", DateTime.Now.ToString(), "", null));
            Assert.False(new TargetedApmTasks().CommitApmTaskStatus(deviceId, "", Unique("no such package"), 0, 0));
        }

        [Fact]
        public void AResultFromADirectoryTargetResolvesTheComputerAndCompletesThePushTask()
        {
            string deviceId;
            int computer = NewComputer(out deviceId);
            int owner = NewOwner();
            EPackage package = NewPackage(owner);
            int task = NewTask(owner, package.ID, STATUS.STATUS_RUNNING);
            string user = Unique(@"SUITE\user");
            int directoryUser = ApmPolicyUsers.AddUser(DB.db, user);
            DB.db.ExecuteInsertP("LD_LDAP_TARGETS", new[] { "LD_TASK_IDN", "APM_POLICY_USERS_IDN" }, new object[] { task, directoryUser });

            Assert.True(new TargetedApmTasks().CommitSDStatus(task, 0, true, 0, deviceId, "OTHER\\nobody\n" + user, "", DateTime.Now.ToString(), "", null));

            Assert.Equal(computer, DB.db.ExecuteScalarP("SELECT COMPUTER_IDN FROM LD_LDAP_TARGETS WHERE LD_TASK_IDN = ? AND APM_POLICY_USERS_IDN = ?", task, directoryUser));
            Assert.Equal((int)MACSTATUS.DONE, MachineValue("MAC_STATUS", task, computer));
            Assert.Equal(1101, MachineValue("MAC_RETCODE", task, computer));
            Assert.Equal(directoryUser, MachineValue("APM_POLICY_USERS_IDN", task, computer));
            Assert.Equal((int)STATUS.DONEALL, DB.db.ExecuteScalarP("SELECT TASK_STATUS FROM LD_TASK WHERE LD_TASK_IDN = ?", task));
        }

        [Fact]
        public void AResultForAComputerTheTaskDidNotNameAddsAStatusOnlyRowAndAnUnfinishedOneStaysInProgress()
        {
            string deviceId;
            int computer = NewComputer(out deviceId);
            int owner = NewOwner();
            int task = NewTask(owner, 0, STATUS.STATUS_RUNNING);

            Assert.True(new TargetedApmTasks().CommitSDStatus(task, 0, false, -3, deviceId, "", "", DateTime.Now.ToString(), "", null));

            Assert.Equal((int)TaskMachine.TargetSourceType.StatusOnly, MachineValue("SOURCE_TYPE", task, computer));
            Assert.Equal((int)MACSTATUS.MACSTATUS_INPROGRESS, MachineValue("MAC_STATUS", task, computer));
            Assert.Equal((int)STATUS.DONEPARTIAL, DB.db.ExecuteScalarP("SELECT TASK_STATUS FROM LD_TASK WHERE LD_TASK_IDN = ?", task));
        }

        [Fact]
        public void ClientCodesForWorkInProgressAndDelaysMapBeforeTheSignRule()
        {
            Assert.Equal(4, TargetedApmTasks.MacStatusFromRetCode(TargetedApmTasks.SD_STATUS_INPROGRESS, 0));
            Assert.Equal(4, TargetedApmTasks.MacStatusFromRetCode(TargetedApmTasks.SDCD_CLIENT_TASK_QUEUED, 7));
            Assert.Equal(10, TargetedApmTasks.MacStatusFromRetCode(TargetedApmTasks.SD_SDCD_USER_DELAYED, 0));
            Assert.Equal(3, TargetedApmTasks.MacStatusFromRetCode(-1, 0));
            Assert.Equal(2, TargetedApmTasks.MacStatusFromRetCode(1603, 0));
        }

        [Fact]
        public void ATasksPolicyIsStoredOnceAndReadBack()
        {
            int task = NewTask(NewOwner(), 0, STATUS.STATUS_ACTIVE);
            TaskPolicy policy = new TaskPolicy(task, "Office", "Office suite", Guid.NewGuid().ToString(), "setup.exe /q", 1, 2, 3) { fullPath = @"\\core\packages\office.msi", hash = "ABCD" };
            TaskPolicy.SetTaskPolicy(DB.db, policy);
            policy.legacyCmdLine = "setup.exe /q /norestart";
            TaskPolicy.SetTaskPolicy(DB.db, policy);

            TaskPolicy loaded = TaskPolicy.LoadTaskPolicy(DB.db, task);
            Assert.Equal(1, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM TaskPolicy WHERE LD_TASK_IDN = ?", task));
            Assert.Equal("setup.exe /q /norestart", loaded.legacyCmdLine);
            Assert.Equal(@"\\core\packages\office.msi", loaded.fullPath);
            Assert.Equal(new[] { 1, 2, 3 }, new[] { loaded.apmType, loaded.apmFrequency, loaded.apmPeriod });
            Assert.Null(TaskPolicy.LoadTaskPolicy(DB.db, -task));
        }

        [Fact]
        public void AClientsAgentVersionNamesItsRelease()
        {
            string deviceId;
            int computer = NewComputer(out deviceId);
            DB.db.ExecuteInsertP("SCANNER", new[] { "COMPUTER_IDN", "VERSION", "TYPE" }, new object[] { computer, "8.6.2", "Mac OS X" });

            ClientVersion version = SWDVersion.GetClientVersion(DB.db, computer);
            Assert.Equal(SWDVersions.DALSALOR8_7, SWDVersion.VersionFromClientVersion(version));
            Assert.Equal("87", SWDVersion.ShortVersionString(SWDVersion.VersionFromClientVersion(version)));
            Assert.Equal(SWDVersions.DALSALOR9, SWDVersion.VersionFromString("9.0.1", SWDVersions.DALSALOR8));
        }

        [Fact]
        public void ComputerMacrosInACommandLineTakeTheComputersValues()
        {
            string deviceId;
            int computer = NewComputer(out deviceId);
            string name = Convert.ToString(DB.db.ExecuteDataTableP("SELECT DeviceName FROM Computer WHERE Computer_Idn = ?", computer).Rows[0][0]);
            string commandLine = "setup.exe /name=%Computer.Device Name% /id=%Computer.ID% /again=%Computer.Device Name% %Computer.Open";

            DatabaseBnfMacros.ReplaceMacros(DB.db, computer, ref commandLine);

            Assert.Equal("setup.exe /name=" + name + " /id=" + computer + " /again=" + name + " %Computer.Open", commandLine);
        }
    }
}
