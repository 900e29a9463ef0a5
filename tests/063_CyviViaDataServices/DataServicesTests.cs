using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Threading;
using CyviVia.DataServices;
using Xunit;

namespace Tests.CyviViaDataServices
{
    /// <summary>Needs the database of db/start-database.sh and its registry settings.</summary>
    public class DataServicesTests
    {
        private static OleDbHelper OpenFromRegistry()
        {
            var settings = new DbConnection(Environment.MachineName);
            var helper = new OleDbHelper();
            helper.Initialize(settings.ConnectionString);
            return helper;
        }

        [Fact]
        public void RegistrySettingsOpenTheCoreDatabase()
        {
            var settings = new DbConnection(Environment.MachineName);
            Assert.False(settings.isOracle);
            Assert.StartsWith("PROVIDER=SQLOLEDB", settings.ConnectionString);

            OleDbHelper helper = OpenFromRegistry();
            try
            {
                Assert.Equal("dbo", helper.SchemaOwner);
                Assert.True(helper.DoesTableExist("KEYVALUE"));
                Assert.True(helper.DoesColumnExist("KEYVALUE", "KEYNAME"));
                Assert.False(helper.DoesColumnExist("KEYVALUE", "NO_SUCH_COLUMN"));
            }
            finally { helper.Dispose(); }
        }

        /// <summary>Half the threads read through 091's DbConnection, which reads the same keys.</summary>
        [Fact]
        public void Settings_read_here_and_by_091_on_several_threads_at_once_come_back_whole()
        {
            string expected = new DbConnection(Environment.MachineName).ConnectionString;
            var read = new ConcurrentBag<string>();
            Thread[] threads = Enumerable.Range(0, 8).Select(n => new Thread(() =>
            {
                for (int i = 0; i < 20; i++)
                {
                    try
                    {
                        read.Add(n % 2 == 0 ? new DbConnection(Environment.MachineName).ConnectionString
                            : new CyviVia.ManagementSuite.Database.DbConnection(Environment.MachineName).ConnectionString);
                    }
                    catch (Exception e) { read.Add(e.GetType().Name); }
                }
            })).ToArray();
            foreach (Thread t in threads) t.Start();
            foreach (Thread t in threads) t.Join();

            Assert.Equal(160, read.Count);
            Assert.All(read, s => Assert.Equal(expected, s));
        }

        [Fact]
        public void NestedTransactionCommitsNothingUntilTheOuterEndAndRollsBackAll()
        {
            OleDbHelper helper = OpenFromRegistry();
            try
            {
                helper.BeginTransaction();
                helper.BeginTransaction();
                int idn = helper.InsertRowGetIdentity(helper.Transaction, "KEYVALUE",
                    helper.Parameter("APPLICATIONNAME", "Tests.063"), helper.Parameter("KEYNAME", "tx"), helper.Parameter("KEYTYPE", 1));
                Assert.True(helper.IsValidIdnRange(idn));
                string select = "SELECT KEYNAME FROM KEYVALUE WHERE KEYVALUE_IDN = ?";
                Assert.Equal("tx", helper.ExecuteScalar(helper.Transaction, CommandType.Text, select, idn));

                helper.CommitTransaction();
                Assert.NotNull(helper.Transaction);
                helper.RollbackTransaction();

                Assert.Null(helper.Transaction);
                Assert.Null(helper.ExecuteScalar(select, idn));
            }
            finally { helper.Dispose(); }
        }

        [Fact]
        public void AbortEndsEveryNestedBeginSoAnotherThreadCanBegin()
        {
            OleDbHelper helper = OpenFromRegistry();
            try
            {
                helper.AbortTransaction();
                helper.BeginTransaction();
                helper.BeginTransaction();
                helper.AbortTransaction();
                Assert.Null(helper.Transaction);

                var other = new Thread(() => { helper.BeginTransaction(); helper.CommitTransaction(); }) { IsBackground = true };
                other.Start();
                Assert.True(other.Join(TimeSpan.FromSeconds(30)));
            }
            finally { helper.Dispose(); }
        }
    }
}
