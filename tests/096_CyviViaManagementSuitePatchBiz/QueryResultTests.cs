using System;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz;
using Xunit;

namespace Tests.PatchBiz
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class QueryResultTests
    {
        [Fact]
        public void AnOutdatedQueryIsResolvedAgainBeforeAComputerIsLookedUpInItsResults()
        {
            string name = "PC096-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int matching = DB.db.ExecuteInsertP("Computer", new[] { "DeviceName" }, new object[] { name });
            int other = DB.db.ExecuteInsertP("Computer", new[] { "DeviceName" }, new object[] { name + "-other" });
            string guid = Guid.NewGuid().ToString();
            DB.db.ExecuteInsertP("Query", new[] { "Name", "Guid", "Filter", "LastResolvedDate" },
                new object[] { name, guid, "\"Computer\".\"Device Name\" = \"" + name + "\"", DateTime.Now.AddDays(-1) });

            Assert.True(GlobalBiz.IsComputerInQueryResult(guid, matching));
            Assert.False(GlobalBiz.IsComputerInQueryResult(guid, other));
            Assert.False(GlobalBiz.IsComputerInQueryResult(Guid.NewGuid().ToString(), matching));
        }
    }
}
