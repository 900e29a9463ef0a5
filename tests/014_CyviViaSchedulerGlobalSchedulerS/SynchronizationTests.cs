using System;
using System.Data;
using System.Linq;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.Scheduler.GlobalScheduler.Synchronization;
using Xunit;

namespace Tests.GlobalSchedulerSynchronization
{
    [Collection("SuiteDatabase")]
    public class SynchronizationTests
    {
        const int LinkId = 4194304;

        static string ConnectionString { get { return DB.db.ConnectionString; } }

        static DataRow LinkRow()
        {
            DataTable table = new DataTable();
            table.Columns.Add("SYSTEM_IDN", typeof(int));
            table.Columns.Add("CONNECTINFO");
            table.Columns.Add("LINKNAME");
            table.Rows.Add(LinkId, ConnectionString, "LINK1");
            return table.Rows[0];
        }

        [Fact]
        public void TaskFilesAreReadWithTheirDelegatingTask()
        {
            int taskId = DB.db.ExecuteInsertP("DELEGATEDTASK", new[] { "DELEGATINGTASK_IDN", "DELEGATINGCORENAME" }, 77, "CORE-A");
            DB.db.ExecuteNonQueryP("INSERT INTO DELEGATEDTASKFILES (DELEGATEDTASK_IDN, SOURCEURI, DESTINATIONPATH, HASH) VALUES (?,?,?,?)", taskId, "http://a/f.exe", "c:\\f.exe", "abc");
            try
            {
                TaskFile file = Array.Find(SynchronizeFileHash.GetTaskFiles(ConnectionString), f => f.DelegatedTaskId == taskId);
                Assert.Equal(77, file.DelegatingTaskId);
                Assert.Equal("CORE-A", file.DelegatingCoreName);
                Assert.Equal("http://a/f.exe", file.SourceUri);
                Assert.Equal("abc", file.Hash);
            }
            finally
            {
                DB.db.ExecuteNonQueryP("DELETE FROM DELEGATEDTASKFILES WHERE DELEGATEDTASK_IDN = ?", taskId);
                DB.db.ExecuteNonQueryP("DELETE FROM DELEGATEDTASK WHERE DELEGATEDTASK_IDN = ?", taskId);
            }
        }

        // Synchronize reads the link, finds the linked database's catalog and owner, and runs the
        // link's statements. Here the local delete runs; the four-part-name insert cannot (no
        // linked servers on this server), so the link's pass reports false.
        [Fact]
        public void MachineLogSyncClearsTheLinksLocalLogsBeforeCopying()
        {
            DB.db.ExecuteNonQueryP("INSERT INTO METASYSTEMS (SYSTEM_IDN, CONNECTINFO, LINKNAME) VALUES (?,?,?)", LinkId, ConnectionString, "LINK1");
            DB.db.ExecuteNonQueryP("INSERT INTO DISTRIBUTIONTASKLOG (LD_TASK_IDN, COMPUTER_IDN, LOGDATA) VALUES (?,?,?)", 901, LinkId + 45, "remote");
            DB.db.ExecuteNonQueryP("INSERT INTO DISTRIBUTIONTASKLOG (LD_TASK_IDN, COMPUTER_IDN, LOGDATA) VALUES (?,?,?)", 901, 45, "local");
            try
            {
                Assert.False(new SynchronizeTaskMachineLogs().Synchronize(ConnectionString));
                DataTable left = DB.db.ExecuteDataTableP("SELECT COMPUTER_IDN FROM DISTRIBUTIONTASKLOG WHERE LD_TASK_IDN = ?", 901);
                Assert.Equal(45, Convert.ToInt32(Assert.Single(left.Rows.Cast<DataRow>())[0]));
            }
            finally
            {
                DB.db.ExecuteNonQueryP("DELETE FROM DISTRIBUTIONTASKLOG WHERE LD_TASK_IDN = ?", 901);
                DB.db.ExecuteNonQueryP("DELETE FROM METASYSTEMS WHERE SYSTEM_IDN = ?", LinkId);
            }
        }

        // Fails the first link it is given and passes every later one.
        class FirstLinkFails : DefaultSynchronizer
        {
            int calls;

            protected override bool DoWork(DataRow linkInfoRow, CyviViaDatabase rollupDatabase, IQueryFormatter queryFormatter) { return calls++ > 0; }

            protected override bool DoWork(DataRow linkInfoRow, CyviViaDatabase rollupDatabase, IQueryFormatter queryFormatter, int[] taskIds) { return calls++ > 0; }
        }

        [Fact]
        public void AFailedLinkFailsTheSyncEvenWhenTheLastLinkSucceeds()
        {
            DB.db.ExecuteNonQueryP("INSERT INTO METASYSTEMS (SYSTEM_IDN, CONNECTINFO, LINKNAME) VALUES (?,?,?)", LinkId, ConnectionString, "LINK1");
            DB.db.ExecuteNonQueryP("INSERT INTO METASYSTEMS (SYSTEM_IDN, CONNECTINFO, LINKNAME) VALUES (?,?,?)", 2 * LinkId, ConnectionString, "LINK2");
            try
            {
                Assert.False(new FirstLinkFails().Synchronize(ConnectionString));
                Assert.False(new FirstLinkFails().Synchronize(ConnectionString, new[] { 901 }));
            }
            finally
            {
                DB.db.ExecuteNonQueryP("DELETE FROM METASYSTEMS WHERE SYSTEM_IDN IN (?,?)", LinkId, 2 * LinkId);
            }
        }

        [Fact]
        public void SqlServerFormatterPutsLinkDatabaseAndOwnerFirst()
        {
            IQueryFormatter formatter = QueryFormatter.GetFormatter(new DatabaseInfo(DB.db, LinkRow()));
            string sql = formatter.Format(Sql.QueryId.DeleteTaskMachines, formatter.BuildQuestionMarkStringByNumber(2));
            Assert.Matches(@"^DELETE FROM \[LINK1\]\.\[[^\]]+\]\.\[[^\]]+\]\.DELEGATEDTASKMACHINES WHERE DELEGATEDTASK_IDN IN \(\?,\?\)$", sql);
            Assert.Equal("1,2,3", formatter.BuildCommaDelimmetedStringFromArray(new[] { 1, 2, 3 }));
            Assert.Equal("", formatter.BuildQuestionMarkStringByNumber(0));
        }
    }
}
