using System;
using System.Data;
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
    }
}
