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

        [Fact]
        public void TheVulnerabilitiesByCoreDashboardCountsTheCriticalAndHighScansOfEachCoresComputers()
        {
            string id = "K096-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // A linked core; the Computer_Idn of each of its computers carries its System_Idn.
            int system = new Random().Next(2, 1000) << 21;
            DB.db.ExecuteNonQueryP("INSERT INTO METASYSTEMS (SYSTEM_IDN, CORESERVER) VALUES (?,?)", system, id);
            try
            {
                int computer = system + 96;
                DB.db.ExecuteNonQueryP("INSERT INTO Computer (Computer_Idn, DeviceName, DisplayName) VALUES (?,?,?)", computer, id, id);
                foreach (int severity in new[] { 1, 2 })
                {
                    int vul = DB.db.ExecuteInsertP("Vulnerability", new[] { "Vul_ID", "Lang", "Type", "Status", "Severity", "PublishDate" }, id + severity, "INTL", 0, 1, severity, DateTime.Now);
                    DB.db.ExecuteInsertP("Patch", new[] { "Vulnerability_Idn", "UniqueFilename", "Name", "Ignore" }, vul, id + severity + ".exe", id, 0);
                }
                VulnerabilityCache.ClearCache();
                Assert.True(CVResults.ProcessScanResults(computer, "win10", "ENU", DateTime.Now, "0", new[] {
                    new VulScanResult(computer, id + 1, "INTL", true, id + "1.exe", Vulnerability.PatchDetectedEnum.PDNo),
                    new VulScanResult(computer, id + 2, "INTL", false, id + "2.exe", Vulnerability.PatchDetectedEnum.PDYes) }));

                Dashboard.GetVulnerabilitiesByCoreTable(DB.db, null, null, true);

                System.Data.DataRow core = Dashboard.GetVulnerabilitiesByCore(DB.db, null, null).Rows.Cast<System.Data.DataRow>().Single(r => (string)r["LabelName"] == id);
                Assert.Equal(new object[] { 1, 1, 1, 0 }, new[] { core["Val0"], core["Val1"], core["Val2"], core["Val3"] });
            }
            finally
            {
                DB.db.ExecuteNonQueryP("DELETE FROM METASYSTEMS WHERE SYSTEM_IDN = ?", system);
            }
        }

        [Fact]
        public void EveryCoreOfTheVulnerabilitiesByCoreTableIsShown()
        {
            System.Data.DataTable counts = new System.Data.DataTable();
            counts.Columns.Add("coreserver", typeof(string));
            foreach (string column in new[] { "CriticalScannedCount", "CriticalDetectedCount", "HighScannedCount", "HighDetectedCount" })
                counts.Columns.Add(column, typeof(int));
            counts.Rows.Add("CoreA", 1, 1, 0, 0);
            counts.Rows.Add("CoreB", 2, 1, 1, 0);

            System.Data.DataTable shown = Dashboard.ConvertVulnerabilitiesByCore(counts);

            Assert.Equal(new[] { "CoreA", "CoreB" }, shown.Rows.Cast<System.Data.DataRow>().Select(r => r["LabelName"].ToString()));
        }

        static int InfectedToday()
        {
            var rows = Dashboard.GetVirusesOverLastXDays(DB.db, PatchReportUnit.Day, PatchLineGraphReport.ComputerInfected, true).Rows;
            return rows.Count == 0 ? 0 : (int)rows[0][10];
        }
    }
}
