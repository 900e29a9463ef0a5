using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;
using CyviVia.ManagementSuite.FileReplBiz;
using Xunit;

namespace Tests.FileReplBiz
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class BizTests
    {
        internal static int NewComputer(string name)
        {
            return DB.db.ExecuteInsertP("Computer", new[] { "DeviceName", "DisplayName", "Type" }, new object[] { name, name, "Workstation" });
        }

        [Fact]
        public void AReplicateTaskRunsTheReplicatorWithItsBehaviorOnTheComputersAndStartsNow()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            int pc1 = NewComputer("repl1-" + tag), pc2 = NewComputer("repl2-" + tag);
            Biz biz = new Biz();

            int taskId = biz.CreateFileReplTask(5, new List<int> { pc1, pc2 });

            string script = EScript.GetScriptDirectory(CyviViaDatabase.Get().CoreName) + "\\FileRepl_" + biz.ID + ".ini";
            Assert.Equal("[MACHINES_WIN]" + Environment.NewLine +
                "REMEXEC1=<qt/>%DALSALOR_CLIENT_DIR%\\FileRepl.exe<qt/> /agentbehavior=ReplicationBehavior_5.xml, STATUS", File.ReadAllText(script));
            TASK_DATA task = Task.Find(CyviViaDatabase.Get(), taskId);
            Assert.Equal("FileRepl_" + biz.ID, task.taskName);
            Assert.Equal(STATUS.STATUS_UNSENT, task.taskStatus);
            Assert.Equal(3, task.consoleuserid);
            Assert.Equal("FileRepl_" + biz.ID, DB.db.ExecuteDataTableP("SELECT CFG_NAME FROM LD_TASK_CONFIG WHERE LD_TASK_CONFIG_IDN = ?", task.cfgid).Rows[0][0].ToString());
            DataTable machines = DB.db.ExecuteDataTableP("SELECT COMPUTER_IDN FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? ORDER BY COMPUTER_IDN", taskId);
            Assert.Equal(new[] { pc1, pc2 }, machines.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])).ToArray());

            // A second script made in the same second gets the next free name, the task keeps its name.
            int second = biz.CreateFileReplTask(5, null);
            Assert.True(File.Exists(EScript.GetScriptDirectory(CyviViaDatabase.Get().CoreName) + "\\FileRepl_" + biz.ID + "(1).ini"));
            Assert.Equal(0, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ?", second));

            Assert.True(biz.ScheduleTaskToStartNow(taskId));
            task = Task.Find(CyviViaDatabase.Get(), taskId);
            Assert.Equal(STATUS.STATUS_ACTIVE, task.taskStatus);
            Assert.InRange(Database.TimeTToDateTime(task.timeNextStart), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.False(biz.ScheduleTaskToStartNow(-1));
        }

        class NoScriptDirBiz : Biz
        {
            protected override string GetScriptDir() { return "/missing-" + Guid.NewGuid().ToString("N") + "/scripts"; }
        }

        [Fact]
        public void NoTaskIsMadeWhenItsScriptCannotBeWritten()
        {
            Biz biz = new NoScriptDirBiz();
            Assert.Throws<IOException>(() => biz.CreateFileReplTask(5, null));
            Assert.Equal(0, Convert.ToInt32(DB.db.ExecuteScalarP("SELECT COUNT(*) FROM LD_TASK WHERE TASK_NAME = ?", "FileRepl_" + biz.ID)));
        }
    }
}
