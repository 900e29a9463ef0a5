using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks;
using Xunit;
using ApmCommandLines = CyviVia.ManagementSuite.SoftwareDistribution.Data.ApmCommandLines;
using CustomGroup = CyviVia.ManagementSuite.SoftwareDistribution.Data.CustomGroup;
using TaskTable = CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskTable;

namespace Tests.SoftwareDistributionData
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class SoftwareDistributionDataTests
    {
        static string Unique(string prefix) { return prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 8); }

        static int NewComputer()
        {
            return DB.db.ExecuteInsertP("Computer", new[] { "DeviceName", "DeviceID" }, new object[] { Unique("PC"), Guid.NewGuid().ToString() });
        }

        static int NewOwner()
        {
            return DB.db.ExecuteInsertP("ConsoleUser", new[] { "UserName" }, new object[] { Unique(@"SUITE\swd") });
        }

        /// <summary>A Software Distribution task of its own configuration.</summary>
        static int NewTask(int owner, out int configuration)
        {
            TaskTable tasks = new TaskTable(DB.ConnectionString);
            TASK_CFG_DATA cfg = new TASK_CFG_DATA { exeid = ScheduleExe.SoftwareDistributionExeId(DB.ConnectionString), szCfgName = Unique("cfg"), sParams = new byte[0] };
            configuration = tasks.AddTaskConfiguration(cfg);
            return tasks.AddTask(new ETask { Name = Unique("deploy"), OwnerID = owner, cfgid = configuration, taskStatus = STATUS.STATUS_PENDING });
        }

        static ApmCommandLines Lines(string v8, string v9)
        {
            ApmCommandLines lines = new ApmCommandLines();
            lines[SWDVersions.DALSALOR8] = v8;
            lines[SWDVersions.DALSALOR9] = v9;
            return lines;
        }

        [Fact]
        public void ATaskIsStoredWithItsTargetsListedForItsOwnerAndRemovedWithAllItHolds()
        {
            int owner = NewOwner(), configuration;
            int task = NewTask(owner, out configuration);
            TaskTable tasks = new TaskTable(DB.ConnectionString);
            tasks.AddMachinesToTaskWithObjids(task, new[] { NewComputer(), NewComputer() });
            new ApmCommandLines().CommitCmdLines(DB.ConnectionString, task, Lines("setup /s", "setup /s /v9"));
            new TaskFilesTable(DB.ConnectionString).Insert(task, "http://core/packages/a.msi", @"C:\cache\a.msi", "HASH");

            Assert.Equal(2, tasks.GetMachinesInTaskCount(task));
            Assert.Equal(STATUS.STATUS_PENDING, tasks.FindTask(task).taskStatus);
            Assert.Equal(new[] { task }, TaskSummaryTable.GetUserTasks(owner, ScheduleExe.SoftwareDistributionExeName, CyviVia.ManagementSuite.Database.Tasks.Task.ScriptType.UNSET).Select(t => t.ID));
            Assert.Empty(TaskSummaryTable.GetUserTasks(owner, "Agent Configuration", CyviVia.ManagementSuite.Database.Tasks.Task.ScriptType.UNSET));
            DB.db.ExecuteNonQueryP("INSERT INTO Script (FileName, ScriptType, ConsoleUser_Idn) SELECT CFG_NAME, ?, ? FROM LD_TASK_CONFIG WHERE LD_TASK_CONFIG_IDN = ?", -1, 1, owner, configuration);
            Assert.Contains(task, TaskSummaryTable.GetAllTasks(owner, "", CyviVia.ManagementSuite.Database.Tasks.Task.ScriptType.SCRIPTTYPE_OSD).Select(t => t.ID));
            DB.db.ExecuteNonQueryP("DELETE FROM Script WHERE ConsoleUser_Idn = ?", owner);

            tasks.DeleteTask(task);
            Assert.Throws<CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskNotFoundException>(() => tasks.FindTask(task));
            Assert.Null(new ApmCommandLines().GetCommandLines(DB.ConnectionString, task));
            Assert.Equal(0, new TaskFilesTable(DB.ConnectionString).Load(task).Rows.Count);
            Assert.Equal(0, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM LD_TASK_CONFIG WHERE LD_TASK_CONFIG_IDN = ?", configuration));
        }

        [Fact]
        public void ApmCommandLinesAreKeptPerAgentVersionAndTravelAsXml()
        {
            int configuration;
            int task = NewTask(NewOwner(), out configuration);
            ApmCommandLines store = new ApmCommandLines();
            store.CommitCmdLines(DB.ConnectionString, task, Lines("setup /s", "setup /s /v9"));
            ApmCommandLines changed = new ApmCommandLines();
            changed[SWDVersions.DALSALOR9] = "setup /s /norestart";
            store.CommitCmdLines(DB.ConnectionString, task, changed);

            XmlCommandLines lines = store.GetCommandLines(DB.ConnectionString, task);
            Assert.Equal(2, lines.Count);
            Assert.Equal("setup /s", lines[SWDVersions.DALSALOR8]);
            Assert.Equal("setup /s /norestart", lines[SWDVersions.DALSALOR9]);

            StringWriter xml = new StringWriter();
            new XmlSerializer(typeof(XmlCommandLines)).Serialize(xml, lines);
            XmlCommandLines read = (XmlCommandLines)new XmlSerializer(typeof(XmlCommandLines)).Deserialize(new StringReader(xml.ToString()));
            Assert.Equal("setup /s /norestart", read[SWDVersions.DALSALOR9]);

            DelegatedTask delegated = DelegatedTask.Insert(DB.ConnectionString, Unique("ROLLUP"), 5, "admin", "deploy", "", false);
            int delegatedTaskId = DelegatedTask.DelegatedTaskIdToTaskId(delegated.Id);
            store.CommitCmdLines(DB.ConnectionString, delegatedTaskId, Lines("rollup /s", "rollup /s /v9"));
            Assert.Equal("rollup /s", store.GetCommandLines(DB.ConnectionString, delegatedTaskId)[SWDVersions.DALSALOR8]);
            Assert.Equal(2, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM DelegatedApmCmds WHERE DelegatedTask_Idn = ?", delegated.Id));
            Assert.Throws<ArgumentException>(() => store.CommitCmdLines(DB.ConnectionString, task, new ApmCommandLines()));
        }

        [Fact]
        public void DeletingTheCommandLinesOfADelegatedTaskRemovesItsStoredLines()
        {
            DelegatedTask delegated = DelegatedTask.Insert(DB.ConnectionString, Unique("ROLLUP"), 6, "admin", "deploy", "", false);
            int delegatedTaskId = DelegatedTask.DelegatedTaskIdToTaskId(delegated.Id);
            ApmCommandLines store = new ApmCommandLines();
            store.CommitCmdLines(DB.ConnectionString, delegatedTaskId, Lines("rollup /s", "rollup /s /v9"));
            store.DeleteCmdLines(DB.ConnectionString, delegatedTaskId);
            Assert.Equal(0, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM DelegatedApmCmds WHERE DelegatedTask_Idn = ?", delegated.Id));
            Assert.Null(store.GetCommandLines(DB.ConnectionString, delegatedTaskId));
        }

        public class LinesAndNote { public XmlCommandLines Lines; public string Note; }

        [Fact]
        public void CommandLinesInsideADocumentLeaveWhatFollowsThemReadable()
        {
            XmlCommandLines lines = new XmlCommandLines();
            lines[SWDVersions.DALSALOR8] = "setup /s";
            StringWriter xml = new StringWriter();
            XmlSerializer serializer = new XmlSerializer(typeof(LinesAndNote));
            serializer.Serialize(xml, new LinesAndNote { Lines = lines, Note = "after" });
            LinesAndNote read = (LinesAndNote)serializer.Deserialize(new StringReader(xml.ToString()));
            Assert.Equal("setup /s", read.Lines[SWDVersions.DALSALOR8]);
            Assert.Equal("after", read.Note);
        }

        [Fact]
        public void ADelegatedTaskIsFoundByItsDelegatorAndKeepsEachMachinesStatus()
        {
            string core = Unique("ROLLUP");
            DelegatedTask delegated = DelegatedTask.Insert(DB.ConnectionString, core, 41, @"SUITE\admin", "Office", "Office suite", true);
            Assert.Equal(delegated.Id, DelegatedTask.Find(DB.ConnectionString, core, 41).Id);
            Assert.Null(DelegatedTask.Find(DB.ConnectionString, core, 42));
            delegated.UpdateTaskInformation(DB.ConnectionString, @"SUITE\bob", "Office 2", "Office suite, again", false);
            Assert.True(DelegatedTask.UpdateDelegatedTask(DB.ConnectionString, 1, 2, 3, "apm-guid-" + core, "desc", "Office", "office.msi", "HASH", 1, delegated.Id));

            int computer = NewComputer();
            DelegatedMachine.SetStatus(DB.ConnectionString, delegated.Id, computer, (int)MACSTATUS.ACTIVE, 0, DateTime.Now, "", 0);
            DelegatedMachine.SetStatus(DB.ConnectionString, delegated.Id, computer, (int)MACSTATUS.DONE, 0, DateTime.Now, "installed", 0);
            DelegatedTask.SetTaskStatus(DB.ConnectionString, delegated.Id, (int)STATUS.STATUS_ACTIVE);

            DelegatedTask found = DelegatedTask.Find(DB.ConnectionString, delegated.Id);
            int id = 0, status = 0, skeleton = 0, task = 0;
            string delegatingCore = null, user = null;
            found.GetTaskData(ref id, ref status, ref skeleton, ref delegatingCore, ref task, ref user);
            Assert.Equal(new object[] { delegated.Id, (int)STATUS.STATUS_ACTIVE, 41, core, @"SUITE\bob" }, new object[] { id, status, task, delegatingCore, user });
            Assert.Equal(1, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM DelegatedStatus WHERE DelegatedTask_Idn = ?", delegated.Id));
            Assert.Equal((int)MACSTATUS.DONE, DB.db.ExecuteScalarP("SELECT MachineStatus FROM DelegatedStatus WHERE DelegatedTask_Idn = ?", delegated.Id));
            Assert.True(DelegatedTask.IsDelegatedTask(DelegatedTask.DelegatedTaskIdToTaskId(delegated.Id)));
            Assert.Equal(delegated.Id, DelegatedTask.TaskIdToDelegatedTaskId(DelegatedTask.DelegatedTaskIdToTaskId(delegated.Id)));
            Assert.Equal(new[] { delegated.Id }, DelegatedTask.GetAllRelatedPolicyTasks(DB.ConnectionString, delegated.Id));
        }

        [Fact]
        public void CustomGroupsNestAndGoWithTheirMembersUnlessATaskUsesThem()
        {
            int owner = NewOwner();
            CustomGroup root = new CustomGroup(DB.ConnectionString) { Name = Unique("Packages"), Type = (int)GroupMemberType.Package, UserId = owner };
            int rootId = root.Set();
            CustomGroup tools = new CustomGroup(DB.ConnectionString) { Name = "Tools", Type = (int)GroupMemberType.Package, UserId = owner, ParentId = rootId };
            int toolsId = tools.Set();
            Assert.Equal(toolsId, new CustomGroup(DB.ConnectionString) { Name = "Tools", Type = (int)GroupMemberType.Package, UserId = owner, ParentId = rootId }.Set());
            int netId = new CustomGroup(DB.ConnectionString) { Name = "Net", Type = (int)GroupMemberType.Package, UserId = owner, ParentId = toolsId }.Set();
            DB.db.ExecuteInsertP("CustomGroupPackage", new[] { "CustomGroup_Idn", "Member_Idn" }, new object[] { netId, -NewComputer() });

            Assert.Equal(toolsId, CustomGroup.GetGroupIdnFromName(DB.ConnectionString, "Tools", rootId));
            Assert.Equal(new[] { rootId, toolsId }, new[] { root.FindGroup(root.Name, 0), root.FindGroup("Tools", rootId) });
            Assert.Equal(new ArrayList { toolsId }, new CustomGroup(DB.ConnectionString) { Type = (int)GroupMemberType.Package, UserId = owner, ParentId = rootId }.ChildGroups());
            CustomGroup loaded = new CustomGroup(DB.ConnectionString, owner, netId);
            Assert.True(loaded.Load());
            Assert.Equal(toolsId, loaded.ParentId);

            int taskGroup = new CustomGroup(DB.ConnectionString) { Name = Unique("My tasks"), Type = (int)GroupMemberType.TaskUser, UserId = owner }.Set();
            DB.db.ExecuteInsertP("LD_TASK", new[] { "TASK_NAME", "USER_CUSTOMGROUP_IDN" }, new object[] { Unique("task"), taskGroup });
            new CustomGroup(DB.ConnectionString, owner, taskGroup).Delete();
            Assert.Equal(1, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM CustomGroup WHERE CustomGroup_Idn = ?", taskGroup));

            new CustomGroup(DB.ConnectionString, owner, toolsId).Remove("CustomGroupPackage");
            Assert.Equal(0, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM CustomGroup WHERE CustomGroup_Idn IN (?, ?)", toolsId, netId));
            Assert.Equal(0, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM CustomGroupPackage WHERE CustomGroup_Idn = ?", netId));
            Assert.Equal(1, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM CustomGroup WHERE CustomGroup_Idn = ?", rootId));
            Assert.Throws<ArgumentException>(() => new CustomGroup(DB.ConnectionString, owner, rootId).Remove("CustomGroupPackage; drop table x"));
        }

        [Fact]
        public void AComputersTaskLogIsWrittenOnceThenReplacedAndDeleted()
        {
            int configuration;
            int task = NewTask(NewOwner(), out configuration);
            int delegatedTask = DelegatedTask.DelegatedTaskIdToTaskId(DelegatedTask.Insert(DB.ConnectionString, Unique("ROLLUP"), 9, "admin", "t", "", false).Id);
            int first = NewComputer(), second = NewComputer();

            foreach (int taskId in new[] { task, delegatedTask })
            {
                TaskLog log = new TaskLog(DB.ConnectionString) { TaskId = taskId, ComputerId = second };
                log.WriteLog("copying files");
                log.WriteLog("copying files\ninstalled");
                new TaskLog(DB.ConnectionString) { TaskId = taskId, ComputerId = first }.WriteLog("offline");

                Assert.Equal("copying files\ninstalled", log.GetLog());
                Assert.Equal(new[] { first, second }, log.GetComputersWithLogsByTaskId(taskId).Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt32(r[0])));
                log.DeleteLog();
                Assert.False(log.DoesLogExist());
                Assert.Equal("", log.GetLog());
            }
        }

        [Fact]
        public void PreferredServersAreChosenByTheClientsAddressRange()
        {
            string lab = Unique("LAB"), any = Unique("ANY");
            int labServer = DB.db.ExecuteInsertP("PreferredServer", new[] { "ServerName", "Description" }, new object[] { lab, "lab share" });
            DB.db.ExecuteInsertP("PreferredServer", new[] { "ServerName", "Description" }, new object[] { any, "any client" });
            PreferredServerIPLimitTable limits = new PreferredServerIPLimitTable(DB.ConnectionString);
            limits.Set(labServer, IpAddressString.Pad("10.1.0.1"), IpAddressString.Pad("10.1.0.50"));
            limits.Set(labServer, IpAddressString.Pad("10.1.0.1"), IpAddressString.Pad("10.1.0.99"));

            PreferredServerTable servers = new PreferredServerTable(DB.ConnectionString);
            Func<string, string[]> serversFor = ip => servers.GetAllForIpAddress(IpAddressString.Pad(ip)).Rows.Cast<System.Data.DataRow>()
                .Select(r => r["ServerName"].ToString().Trim()).Where(n => n == lab || n == any).ToArray();
            Assert.Equal(new[] { any, lab }.OrderBy(n => n), serversFor("10.1.0.75"));
            Assert.Equal(new[] { any }, serversFor("10.1.0.100"));
            Assert.Equal(labServer, Convert.ToInt32(servers.GetDataForSpecificServer(lab.ToLower()).Rows[0]["PreferredServer_Idn"]));

            limits.DeleteAll(labServer);
            Assert.Equal(new[] { any, lab }.OrderBy(n => n), serversFor("10.1.0.100"));
        }

        [Fact]
        public void TheHashClearTimeIsStoredAsTheTimeOfTheCall()
        {
            ClearHashData hashes = new ClearHashData(DB.ConnectionString);
            int before = CyviViaDatabase.DateTimeToTimeT(DateTime.Now);
            Assert.True(hashes.SetLastHashClearTimeToNow());
            int stored = hashes.GetLastHashClearTime();
            Assert.InRange(stored, before, CyviViaDatabase.DateTimeToTimeT(DateTime.Now));
            Assert.Equal(-1, new ClearHashData().GetLastHashClearTime());
        }
    }
}
