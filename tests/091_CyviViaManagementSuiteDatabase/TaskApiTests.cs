using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using CyviVia.ManagementSuite.Database;
using Xunit;

namespace Tests.ManagementSuiteDatabase
{
    /// <summary>Needs the database of db/start-database.sh and its registry settings.</summary>
    [Collection("SuiteDatabase")]
    public class TaskApiTests : IDisposable
    {
        private readonly TaskApi _api = new TaskApi();
        private readonly CyviViaDatabase _db = CyviViaDatabase.Get();
        private readonly List<int> _tasks = new List<int>();

        // No task of these tests is left for a scheduler to run.
        public void Dispose()
        {
            foreach (int taskId in _tasks)
                _api.DeleteTask(taskId);
        }

        private int NewTask(int maxRetries, uint weekFlags)
        {
            int exe = _db.ExecuteInsertP("LD_SCHEDULE_EXE", new[] { "EXE_NAME", "EXE_UNC" }, DatabaseTests.Unique("Tests091 exe"), "sched.exe");
            int cfg = _api.AddTaskConfiguration(new TASK_CFG_DATA { exeid = exe, szCfgName = "cfg", sParams = Encoding.UTF8.GetBytes("script.ini") });
            TASK_DATA task = new TASK_DATA { taskName = DatabaseTests.Unique("task"), cfgid = cfg, maxRetries = maxRetries, weekFlags = weekFlags,
                timeNextStart = Database.DateTimeToTimeT(DateTime.Now.AddHours(1)) };
            int taskId = _api.AddTask(task);
            _tasks.Add(taskId);
            return taskId;
        }

        private TASK_DATA Find(int taskId)
        {
            TASK_DATA task;
            Assert.True(_api.FindTask(taskId, out task));
            return task;
        }

        private List<int> Machines(int taskId)
        {
            List<int> ids = new List<int>();
            MACHINE_DATA machine;
            for (bool more = _api.FindFirstTaskMachine(taskId, out machine); more; more = _api.FindNextTaskMachine(out machine))
                ids.Add(machine.objid);
            ids.Sort();
            return ids;
        }

        [Fact]
        public void CreatesModifiesCancelsAndDeletesAScheduledTask()
        {
            int taskId = NewTask(0, 0);
            Assert.True(taskId > 0);
            TASK_DATA task = Find(taskId);
            Assert.Equal(STATUS.HOLD, task.taskStatus);
            Assert.Equal(_api.UserID, task.consoleuserid);
            TASK_CFG_DATA cfg;
            Assert.True(_api.FindTaskConfiguration(task.cfgid, out cfg));
            Assert.Equal("script.ini", Encoding.UTF8.GetString(cfg.sParams));

            task.taskName = "renamed";
            task.taskStatus = STATUS.WAITING;
            Assert.True(_api.ModifyTask(task));
            Assert.Equal("renamed", Find(taskId).taskName);
            Assert.Equal(STATUS.WAITING, Find(taskId).taskStatus);

            Assert.False(_api.IsTaskCanceled(taskId));
            Assert.True(_api.CancelTask(taskId));
            Assert.True(_api.IsTaskCanceled(taskId));

            Assert.True(_api.DeleteTask(taskId));
            TASK_DATA gone;
            Assert.False(_api.FindTask(taskId, out gone));
        }

        [Fact]
        public void TargetsMachinesOnceAndTracksTheirStatus()
        {
            int taskId = NewTask(0, 0);
            int first = DatabaseTests.NewDevice(_db, DatabaseTests.Unique("PC"), "Network");
            int second = DatabaseTests.NewDevice(_db, DatabaseTests.Unique("PC"), "Network");

            Assert.True(_api.AddMachineToTaskWithObjid(taskId, first));
            Assert.True(_api.AddMachineToTaskWithObjid(taskId, first));
            Assert.True(_api.AddMachineToTaskWithObjid(taskId, second));
            Assert.Equal(2, _api.GetMachinesInTaskCount(taskId));
            Assert.Equal(new List<int> { first, second }, Machines(taskId));

            Assert.True(_api.SetTaskMachineStatusWithObjid(taskId, first, (int)MACSTATUS.DONE, 0, -1));
            MACHINE_DATA machine;
            Assert.True(_api.GetTaskMachineData(taskId, first, out machine));
            Assert.Equal((int)MACSTATUS.DONE, machine.iStatus);
            Assert.Equal(1, _api.GetDoneMachinesInTaskCount(taskId));

            Assert.True(_api.RemoveMachineFromTaskWithObjid(taskId, second));
            Assert.Equal(new List<int> { first }, Machines(taskId));
            Assert.True(_api.DeleteTask(taskId));
        }

        [Fact]
        public void TaskStatusFollowsHowManyMachinesAreDone()
        {
            int taskId = NewTask(5, 0);
            int first = DatabaseTests.NewDevice(_db, DatabaseTests.Unique("PC"), "Network");
            int second = DatabaseTests.NewDevice(_db, DatabaseTests.Unique("PC"), "Network");
            _api.AddMachineToTaskWithObjid(taskId, first);
            _api.AddMachineToTaskWithObjid(taskId, second);
            TaskCompletion completion = new TaskCompletion();

            Assert.Equal((int)STATUS.DONENONE, completion.UpdateTaskStatus(taskId));
            _api.SetTaskMachineStatusWithObjid(taskId, first, (int)MACSTATUS.DONE, 0, -1);
            Assert.Equal((int)STATUS.DONEPARTIAL, completion.UpdateTaskStatus(taskId));
            _api.SetTaskMachineStatusWithObjid(taskId, second, (int)MACSTATUS.DONE, 0, -1);
            Assert.Equal((int)STATUS.DONEALL, completion.UpdateTaskStatus(taskId));
            Assert.Equal(STATUS.DONEALL, Find(taskId).taskStatus);
        }

        [Fact]
        public void AFailedRunWaitsForARetryUntilTheRetriesAreUsedUp()
        {
            int taskId = NewTask(1, 0);

            Assert.True(_api.SetTaskStatusEx(taskId, STATUS.FAILED, false));
            TASK_DATA task = Find(taskId);
            Assert.Equal(STATUS.WAITING, task.taskStatus);
            Assert.Equal(1, task.timesTried);
            Assert.Equal((int)STATUS.FAILED, task.lastStatus);

            Assert.True(_api.SetTaskStatusEx(taskId, STATUS.FAILED, false));
            task = Find(taskId);
            Assert.Equal(STATUS.FAILED, task.taskStatus);
            Assert.Equal(2, task.timesTried);
            Assert.NotEqual(0, task.timeLastEnd);
        }

        [Fact]
        public void ARecurringTaskThatEndsIsScheduledAgainAfterNow()
        {
            int taskId = NewTask(0, (uint)DAY.MONDAY);
            TASK_DATA task = Find(taskId);
            task.timeNextStart = Database.DateTimeToTimeT(DateTime.Now.AddDays(-10));
            task.timeLastStart = task.timeNextStart;
            Assert.True(_api.ModifyTask(task));

            Assert.True(_api.SetTaskStatusEx(taskId, STATUS.DONE, true));
            task = Find(taskId);
            Assert.Equal(STATUS.WAITING, task.taskStatus);
            Assert.Equal(0, task.timesTried);
            Assert.True(Database.TimeTToDateTime(task.timeNextStart) > DateTime.Now);
            Assert.True(Database.TimeTToDateTime(task.timeNextStart) <= DateTime.Now.AddDays(7));
            Assert.NotEqual(0, task.timeLastRestartAll);
        }

        [Fact]
        public void ATaskWithoutRunTimesKeepsThemEmptyWhenItsStatusIsSet()
        {
            int taskId = NewTask(0, 0);
            TASK_DATA task = Find(taskId);
            task.timeNextStart = 0;
            Assert.True(_api.ModifyTask(task));

            // As the example task host stores a run's answered status.
            Assert.True(_api.SetTaskStatus(taskId, STATUS.DONE));

            Assert.Equal(1, _db.ExecuteScalarP("select count(*) from LD_TASK where LD_TASK_IDN = ? and NEXT_START is null and LAST_START is null", taskId));
        }

        [Fact]
        public void AScopedOwnerSeesOnlyTheDevicesOfItsScopesAndUnmanagedOnes()
        {
            int taskId = NewTask(0, 0);
            int inScope = DatabaseTests.NewDevice(_db, DatabaseTests.Unique("PC"), "Network");
            int outOfScope = DatabaseTests.NewDevice(_db, DatabaseTests.Unique("PC"), "Network");
            int unmanaged = DatabaseTests.NewDevice(_db, DatabaseTests.Unique("PC"), "Unmanaged Device");
            foreach (int device in new[] { inScope, outOfScope, unmanaged })
                _api.AddMachineToTaskWithObjid(taskId, device);
            int user = _db.ExecuteInsertP("ConsoleUser", new[] { "USERNAME", "RIGHTS" }, DatabaseTests.Unique("user"), 0);
            int group = _db.ExecuteInsertP("ConsoleUser", new[] { "USERNAME", "RIGHTS" }, DatabaseTests.Unique("group"), 0);
            int scope = _db.ExecuteInsertP("Scope", new[] { "NAME", "SCOPETYPE" }, DatabaseTests.Unique("scope"), 2);
            _db.ExecuteNonQueryP("insert into ScopeComputer (Scope_Idn, Computer_Idn) values (?, ?)", scope, inScope);
            _db.ExecuteNonQueryP("insert into ConsoleUserGroup (User_Idn, Group_Idn) values (?, ?)", user, group);
            _db.ExecuteNonQueryP("insert into ConsoleUserScope (ConsoleUser_Idn, Scope_Idn) values (?, ?)", group, scope);
            _db.ExecuteNonQueryP("update LD_TASK set ScopeUser_Idn = ? where LD_TASK_IDN = ?", user, taskId);

            Assert.Equal(new List<int> { inScope, unmanaged }, Machines(taskId));
            Assert.Equal(2, _api.GetMachinesInTaskCount(taskId));

            // A scope of every device lifts the limit.
            int all = _db.ExecuteInsertP("Scope", new[] { "NAME", "SCOPETYPE" }, DatabaseTests.Unique("all"), 1);
            _db.ExecuteNonQueryP("insert into ConsoleUserScope (ConsoleUser_Idn, Scope_Idn) values (?, ?)", user, all);
            Assert.Equal(3, Machines(taskId).Count);
        }

        [Fact]
        public void DeletingATaskRemovesTheUnmanagedDevicesOnlyItListed()
        {
            int taskId = NewTask(0, 0);
            int otherTask = NewTask(0, 0);
            int onlyHere = DatabaseTests.NewDevice(_db, DatabaseTests.Unique("PC"), "Unmanaged Device");
            int shared = DatabaseTests.NewDevice(_db, DatabaseTests.Unique("PC"), "Unmanaged Device");
            int managed = DatabaseTests.NewDevice(_db, DatabaseTests.Unique("PC"), "Network");
            foreach (int device in new[] { onlyHere, shared, managed })
                _api.AddMachineToTaskWithObjid(taskId, device);
            _api.AddMachineToTaskWithObjid(otherTask, shared);

            Assert.True(_api.DeleteTask(taskId));

            string count = "select count(*) from Computer where Computer_Idn = ?";
            Assert.Equal(0, _db.ExecuteScalarP(count, onlyHere));
            Assert.Equal(1, _db.ExecuteScalarP(count, shared));
            Assert.Equal(1, _db.ExecuteScalarP(count, managed));
            Assert.Equal(0, _db.ExecuteScalarP("select count(*) from LD_TASK_MACHINE where LD_TASK_IDN = ?", taskId));
        }

        [Fact]
        public void RemovingADeviceKeepsTheDirectoryObjectThatResolvedOnlyToIt()
        {
            int taskId = NewTask(0, 0);
            int alone = DatabaseTests.NewDevice(_db, DatabaseTests.Unique("PC"), "Network");
            int member = DatabaseTests.NewDevice(_db, DatabaseTests.Unique("PC"), "Network");
            int other = DatabaseTests.NewDevice(_db, DatabaseTests.Unique("PC"), "Network");
            int machineObject = _db.ExecuteInsertP("APM_POLICY_USERS", new[] { "USER_NAME", "OBJECT_TYPE" }, DatabaseTests.Unique("cn=pc"), 1);
            int groupObject = _db.ExecuteInsertP("APM_POLICY_USERS", new[] { "USER_NAME", "OBJECT_TYPE" }, DatabaseTests.Unique("cn=group"), 2);
            Assert.True(_api.AddLdapObject(taskId, machineObject));
            Assert.True(_api.AddLdapObject(taskId, machineObject));
            Assert.True(_api.AddLdapObject(taskId, groupObject));
            string targets = "select count(*) from LD_LDAP_TARGETS where LD_TASK_IDN = ? and APM_POLICY_USERS_IDN = ?";
            Assert.Equal(1, _db.ExecuteScalarP(targets, taskId, machineObject));
            string link = "insert into LD_LDAP_TARGETS (LD_TASK_IDN, APM_POLICY_USERS_IDN, COMPUTER_IDN) values (?, ?, ?)";
            _db.ExecuteNonQueryP("update LD_LDAP_TARGETS set COMPUTER_IDN = ? where LD_TASK_IDN = ? and APM_POLICY_USERS_IDN = ?", alone, taskId, machineObject);
            _db.ExecuteNonQueryP("update LD_LDAP_TARGETS set COMPUTER_IDN = ? where LD_TASK_IDN = ? and APM_POLICY_USERS_IDN = ?", member, taskId, groupObject);
            _db.ExecuteNonQueryP(link, taskId, groupObject, other);
            foreach (int device in new[] { alone, member, other })
                _api.AddMachineToTaskWithObjid(taskId, device);

            Assert.True(_api.RemoveMachineFromTaskWithObjid(taskId, alone));
            Assert.True(_api.RemoveMachineFromTaskWithObjid(taskId, member));

            Assert.Equal(1, _db.ExecuteScalarP(targets + " and COMPUTER_IDN is null", taskId, machineObject));
            Assert.Equal(1, _db.ExecuteScalarP(targets, taskId, groupObject));
            Assert.Equal(1, _db.ExecuteScalarP(targets + " and COMPUTER_IDN = ?", taskId, groupObject, other));
            Assert.Equal(new List<int> { other }, Machines(taskId));
        }

        [Fact]
        public void PurgingHealEventsDeletesOnlyThoseBeforeTheDate()
        {
            int device = DatabaseTests.NewDevice(_db, DatabaseTests.Unique("PC"), "Network");
            string insert = "insert into eswd_heal_events (object_idn, event_code, event_time) values (?, 1, ?)";
            _db.ExecuteNonQueryP(insert, device, new DateTime(1990, 1, 1));
            _db.ExecuteNonQueryP(insert, device, new DateTime(2000, 1, 1));

            Assert.True(_api.PurgeEvents(1, 1, 1995));

            string count = "select count(*) from eswd_heal_events where object_idn = ?";
            Assert.Equal(1, _db.ExecuteScalarP(count, device));
            Assert.Equal(1, _db.ExecuteScalarP(count + " and event_time = ?", device, new DateTime(2000, 1, 1)));
            _db.ExecuteNonQueryP("delete from eswd_heal_events where object_idn = ?", device);
        }

        [Fact]
        public void AScriptStoredFromAFileKeepsItsNameAndLines()
        {
            string name = DatabaseTests.Unique("script") + ".ini";
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, "[MACHINES]\nREMEXEC0=a.exe\nREMEXEC1=b.exe\n");

            int id = _api.WriteScriptToDB(path);
            Assert.True(id > 0);
            DataSet ds;
            Assert.True(_api.ReadScriptFromDB(id, out ds));
            _db.ExecuteNonQueryP("delete from CUSTOM_SCRIPT where CUSTOM_SCRIPT_IDN = ?", id);

            DataRow row = ds.Tables[0].Rows[0];
            Assert.Equal(name, row["SCRIPT_FILENAME"].ToString());
            Assert.Equal(new[] { "[MACHINES]", "REMEXEC0=a.exe", "REMEXEC1=b.exe" },
                row["SCRIPT_CONTENTS"].ToString().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void AMachineUpdateWithANewAddressButTheSameHostNameStoresTheAddress()
        {
            string name = DatabaseTests.Unique("PC");
            int device = DatabaseTests.NewDevice(_db, name, "Network");

            MACHINE_DATA machine = new MACHINE_DATA { objid = device, szDisplayName = name, szHostName = name, szIP = "10.0.0.2" };
            Assert.Equal(device, new TaskApi.MachineDataClass(machine).Update(_db));

            Assert.Equal(1, _db.ExecuteScalarP("select count(*) from TCP where COMPUTER_IDN = ? and ADDRESS = ? and HOSTNAME = ?", device, "010.000.000.002", name));
        }
    }
}
