using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler;
using Xunit;
using Xunit.Abstractions;
using Package = CyviVia.ManagementSuite.SoftwareDistribution.Business.Package;

namespace Tests.SoftwareDistributionTaskHandler
{
    /// <summary>Needs the database of db/start-database.sh; the tasks run through the example task host.</summary>
    [Collection("SuiteDatabase")]
    public class TaskHandlerTests
    {
        private readonly ITestOutputHelper _log;
        public TaskHandlerTests(ITestOutputHelper log) { _log = log; }

        internal static string Unique(string prefix) { return prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>A device of the test's own with its operating system and address.</summary>
        internal static int NewDevice(string os, string address)
        {
            string name = Unique("PC");
            int id = DB.db.ExecuteInsertP("Computer", new[] { "DeviceName", "DisplayName", "DeviceID" }, new object[] { name, name, "{" + Guid.NewGuid().ToString().ToUpper() + "}" });
            DB.db.ExecuteInsertP("Operating_System", new[] { "Computer_Idn", "OSType" }, new object[] { id, os });
            DB.db.ExecuteInsertP("TCP", new[] { "Computer_Idn", "Address" }, new object[] { id, address });
            return id;
        }

        internal static SoftwareDistributionTask NewTask(DELIVERY_METHODS type, string primaryFile, out int owner, Action<DeliveryMethod> set = null)
        {
            owner = DB.db.ExecuteInsertP("ConsoleUser", new[] { "UserName" }, new object[] { Unique(@"SUITE\swd") });
            Package package = new Package(DB.ConnectionString);
            package.Name = Unique("setup");
            package.Type = TYPES.GENERIC_EXE;
            package.PrimaryFile = primaryFile;
            package.CommandLine = "/quiet";
            package.ConsoleUserIdn = owner;
            package.CommitNoValidate();

            DeliveryMethod method = new DeliveryMethod(DB.ConnectionString);
            method.Name = Unique("method");
            method.Type = type;
            method.UseMulticast = false;
            if (set != null)
                set(method);
            method.ConsoleUserIdn = owner;
            method.Commit();

            SoftwareDistributionTask task = new SoftwareDistributionTask(DB.ConnectionString, owner);
            task.Name = Unique("task");
            task.Package = package;
            task.DeliveryMethod = method;
            task.Commit();
            return task;
        }

        private string Run(int taskId)
        {
            StringWriter output = new StringWriter();
            ScheduledTaskHandler.Program.Run(taskId, output);
            _log.WriteLine(output.ToString());
            return output.ToString();
        }

        private static string Setup()
        {
            string folder = Path.Combine(Path.GetTempPath(), Unique("swd"));
            Directory.CreateDirectory(folder);
            string setup = Path.Combine(folder, "setup.exe");
            File.WriteAllText(setup, "probe");
            return setup;
        }

        private static object Machine(int task, int computer, string column)
        {
            return DB.db.ExecuteScalarP("SELECT " + column + " FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND COMPUTER_IDN = ?", task, computer);
        }

        [Fact]
        public void APushTaskRecordsEachTargetsResult()
        {
            int owner;
            SoftwareDistributionTask task = NewTask(DELIVERY_METHODS.PUSH, Setup(), out owner);
            int here = NewDevice("Microsoft Windows XP", "127.0.0.1"), away = NewDevice("Microsoft Windows XP", "192.0.2.10");
            task.AddMachines(new[] { here, away });

            string output = Run(task.Id);

            // This machine's agent answers, but no agent version is found on it (no sdclient here): no command line for it.
            Assert.Equal(CyviVia.ManagementSuite.ResultCodes.ResultCodes.SWD_RET_INVALID_RESP, Convert.ToInt32(Machine(task.Id, here, "MAC_RETCODE")));
            // The other's agent is not reached.
            Assert.Equal(3, Convert.ToInt32(Machine(task.Id, away, "MAC_STATUS")));
            Assert.Equal(1803, Convert.ToInt32(Machine(task.Id, away, "MAC_RETCODE")));
            Assert.Contains("The agent did not answer", output);
            // The host keeps each target's log where the console reads it.
            Assert.Contains("The agent did not answer", new TaskLog().ReadLog(DB.ConnectionString, task.Id, away));
        }

        [Fact]
        public void AMacintoshTargetWithoutADownloadCommandFailsWithTheDowngradeError()
        {
            int owner;
            SoftwareDistributionTask task = NewTask(DELIVERY_METHODS.PUSH, Setup(), out owner);
            int mac = NewDevice("Mac OS X", "127.0.0.1");
            task.AddMachines(new[] { mac });

            Run(task.Id);

            // No agent version is found here, so the client needs the download step, which has no command.
            Assert.Equal(1077, Convert.ToInt32(Machine(task.Id, mac, "MAC_RETCODE")));
        }

        [Fact]
        public void APolicyTaskBecomesTheRemoteOperationsOfItsMethodAndPackage()
        {
            int owner;
            SoftwareDistributionTask task = NewTask(DELIVERY_METHODS.PUSH_AND_PULL, Setup(), out owner);
            task.AddMachines(new[] { NewDevice("Microsoft Windows XP", "127.0.0.1") });

            Run(task.Id);

            System.Data.DataRow row = DB.db.ExecuteRowP("SELECT REMOTE_OBJECT_NAME, REMOTE_OBJECT_HASH FROM LD_TASK WHERE LD_TASK_IDN = ?", task.Id);
            Assert.Equal("task" + task.Id + ".xml", row[0].ToString().Trim());
            string operations = File.ReadAllText(Path.Combine(DB.LDLogonPath, "RemoteOperations", row[0].ToString().Trim()));
            _log.WriteLine(operations);
            Assert.Equal(40, row[1].ToString().Trim().Length);
            Assert.Contains("Type=\"Task.DeliveryMethod\" Identifier=\"DeliveryMethod.", operations);
            Assert.Contains("." + task.DeliveryMethod.Id + "\"", operations);
            Assert.Contains("Identifier=\"SWD.MultipleTaskProtection.", operations);
            Assert.Contains("." + task.Id + "\"", operations);
            Assert.Contains("Type=\"SWD.Package.Executable\" Identifier=\"SWD.Package.", operations);
            Assert.Contains("." + task.Package.Id + "\"", operations);
        }

        [Fact]
        public void RepublishingAPolicyTaskStoresItsPullCommandLinesWithTheMacrosReplaced()
        {
            int owner;
            SoftwareDistributionTask task = NewTask(DELIVERY_METHODS.PUSH_AND_PULL, Setup(), out owner);

            bool published = CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.SoftwareDistributionTaskHandler.RepublishPolicyTask(task.Id, false);

            Assert.True(published);
            Assert.Equal((int)STATUS.PULL_AVAILABLE, DB.db.ExecuteScalarP("SELECT TASK_STATUS FROM LD_TASK WHERE LD_TASK_IDN = ?", task.Id));
            string line = DB.db.ExecuteDataTableP("SELECT CMDLINE FROM APMCOMMANDLINES WHERE LD_TASK_IDN = ? AND VERSION = ?", task.Id,
                (int)CyviVia.ManagementSuite.SoftwareDistribution.Apm.SWDVersions.DALSALOR9).Rows[0][0].ToString();
            _log.WriteLine(line);
            // The agent's command line for the package, the task's macros (its id, the package's hash, its file list) replaced.
            Assert.StartsWith("\"%DALSALOR_CLIENT_DIR%\\sdclient.exe\" /p=\"" + task.Package.PrimaryFile + "\"", line);
            Assert.Contains("/taskid=" + task.Id + " ", line);
            Assert.Matches("/Hash=[A-Za-z0-9+/=]{24} ", line);
            Assert.Contains("/FileListName=\"taskmanifest.", line);
            Assert.Contains("/cmds=\"/quiet\"", line);
        }

        [Fact]
        public void RepublishingAPolicyTaskWritesThePolicyOfThatTask()
        {
            int owner;
            SoftwareDistributionTask task = NewTask(DELIVERY_METHODS.PUSH_AND_PULL, Setup(), out owner);

            Assert.True(CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.SoftwareDistributionTaskHandler.RepublishPolicyTask(task.Id, false));

            Assert.Equal(1, Convert.ToInt32(DB.db.ExecuteScalarP("SELECT COUNT(*) FROM TaskPolicy WHERE LD_TASK_IDN = ?", task.Id)));
        }

        private static string PullCommandLine(int taskId)
        {
            return DB.db.ExecuteDataTableP("SELECT CMDLINE FROM APMCOMMANDLINES WHERE LD_TASK_IDN = ? AND VERSION = ?", taskId,
                (int)CyviVia.ManagementSuite.SoftwareDistribution.Apm.SWDVersions.DALSALOR9).Rows[0][0].ToString();
        }

        [Fact]
        public void TheMulticastLicenceRefusesThePeerDownloadShareOfTheCommandLine()
        {
            int owner;
            SoftwareDistributionTask task = NewTask(DELIVERY_METHODS.PUSH_AND_PULL, Setup(), out owner, m => m.SADPercentage = 50);

            Assert.True(CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.SoftwareDistributionTaskHandler.RepublishPolicyTask(task.Id, false));

            string line = PullCommandLine(task.Id);
            Assert.Contains("/taskid=" + task.Id + " ", line);
            Assert.DoesNotContain("/sad=", line);
        }

        [Fact]
        public void TheClientQueueSwitchStaysApartFromTheDependencySwitch()
        {
            int owner;
            SoftwareDistributionTask task = NewTask(DELIVERY_METHODS.PUSH_AND_PULL, Setup(), out owner);
            Package dependency = new Package(DB.ConnectionString);
            dependency.Name = Unique("runtime");
            dependency.Type = TYPES.GENERIC_EXE;
            dependency.PrimaryFile = Setup();
            dependency.ConsoleUserIdn = owner;
            dependency.CommitNoValidate();
            task.Package.DisableClientQueue = true;
            task.Package.PackageDependencies = new List<int> { dependency.Id };
            task.Package.ResetPackageDependencies = true;
            task.Package.CommitNoValidate();

            Assert.True(CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.SoftwareDistributionTaskHandler.RepublishPolicyTask(task.Id, false));

            Assert.Contains("/disableclientqueue /depfile=", PullCommandLine(task.Id));
        }

        public class PushLinesAndNote { public PushCommandLines Lines; public string Note; }

        [Fact]
        public void PushCommandLinesInsideADocumentLeaveWhatFollowsThemReadable()
        {
            PushCommandLines lines = new PushCommandLines();
            lines[SWDVersions.DALSALOR9] = "setup /s";
            lines.RetCodes[SWDVersions.DALSALOR9] = 0;
            StringWriter xml = new StringWriter();
            XmlSerializer serializer = new XmlSerializer(typeof(PushLinesAndNote));
            serializer.Serialize(xml, new PushLinesAndNote { Lines = lines, Note = "after" });
            PushLinesAndNote read = (PushLinesAndNote)serializer.Deserialize(new StringReader(xml.ToString()));
            Assert.Equal("setup /s", read.Lines[SWDVersions.DALSALOR9]);
            Assert.Equal("after", read.Note);
        }

        [Fact]
        public void PushCommandLinesWithoutLinesComeBackFromTheSchedulerData()
        {
            string snippet = GlobalSchedulerData.BuildXmlSnippet(new PushCommandLines());
            Assert.Empty((PushCommandLines)GlobalSchedulerData.ExtractXmlSnippet(snippet, typeof(PushCommandLines)));
        }
    }
}
