using System;
using System.Linq;
using CyviVia.ManagementSuite.Reporting;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz;
using Xunit;

namespace Tests.PatchBiz
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class DashboardTests
    {
        [Fact]
        public void TheComplianceListHoldsThePatchesOfComplianceDefinitionsOnly()
        {
            string id = "C096-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int inList = DB.db.ExecuteInsertP("Vulnerability", new[] { "Vul_ID", "Lang", "Type", "Status", "Compliance", "Title", "PublishDate" }, id, "INTL", 0, 1, 1, "In the list", DateTime.Now);
            int notInList = DB.db.ExecuteInsertP("Vulnerability", new[] { "Vul_ID", "Lang", "Type", "Status", "Compliance", "Title", "PublishDate" }, id + "n", "INTL", 0, 1, 0, "Not compliance", DateTime.Now);
            DB.db.ExecuteInsertP("Patch", new[] { "Vulnerability_Idn", "UniqueFilename", "Name", "Ignore" }, inList, id + ".exe", id, 0);
            DB.db.ExecuteInsertP("Patch", new[] { "Vulnerability_Idn", "UniqueFilename", "Name", "Ignore" }, notInList, id + "n.exe", id, 0);

            var patches = WebPatch.GetCompliancePatches();

            Assert.Single(patches.Where(p => p.UniqueFilename.EndsWith(id + ".exe")));
            Assert.Empty(patches.Where(p => p.UniqueFilename.EndsWith(id + "n.exe")));
        }

        [Fact]
        public void TheSeverityDashboardGivesTheShareOfScannedComputersPerSeverityAndIsKept()
        {
            string id = "S096-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int computer = DB.db.ExecuteInsertP("Computer", new[] { "DeviceName", "DisplayName" }, id, id);
            DB.db.ExecuteInsertP("CVResults", new[] { "Computer_Idn" }, computer);

            var fresh = Dashboard.DashboardSeverityLevels(DB.db, PatchReportType.Vulnerability, true);

            Assert.Equal(new[] { "Critical", "High", "Medium" }, fresh.Rows.Cast<System.Data.DataRow>().Select(r => r["Severity"].ToString()));
            Assert.All(fresh.Rows.Cast<System.Data.DataRow>(), r => Assert.EndsWith("%", r["Percentage"].ToString()));
            Assert.Same(fresh, Dashboard.DashboardSeverityLevels(DB.db, PatchReportType.Vulnerability, false));
        }

        [Fact]
        public void TheInfectedComputersDashboardCountsAComputerWithAnAntivirusEventToday()
        {
            string id = "A096-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int computer = DB.db.ExecuteInsertP("Computer", new[] { "DeviceName", "DisplayName" }, id, id);
            int before = InfectedToday();

            Patch.SetPatchInstallStatus(computer, "EICAR-" + id, "Deleted", 15, 0, 80);

            Assert.Equal(before + 1, InfectedToday());
        }

        static int InfectedToday()
        {
            var rows = Dashboard.GetVirusesOverLastXDays(DB.db, PatchReportUnit.Day, PatchLineGraphReport.ComputerInfected, true).Rows;
            return rows.Count == 0 ? 0 : (int)rows[0][10];
        }
    }
}
