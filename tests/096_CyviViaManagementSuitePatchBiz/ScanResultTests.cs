using System;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz;
using Xunit;

namespace Tests.PatchBiz
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class ScanResultTests
    {
        /// <summary>A computer on which one enabled definition was found by a scan; returns its IDs.</summary>
        static void ScanFinds(out string vulId, out int computer, out int vul)
        {
            vulId = "V096-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            computer = DB.db.ExecuteInsertP("Computer", new[] { "DeviceName", "DisplayName" }, vulId, vulId);
            vul = DB.db.ExecuteInsertP("Vulnerability", new[] { "Vul_ID", "Lang", "Type", "Status", "Severity", "PublishDate" }, vulId, "INTL", 0, 1, 1, DateTime.Now);
            DB.db.ExecuteInsertP("Patch", new[] { "Vulnerability_Idn", "UniqueFilename", "Name", "Ignore" }, vul, "fix096.exe", "fix096.exe", 0);
            VulnerabilityCache.ClearCache();

            VulScanResult found = new VulScanResult(computer, vulId, "INTL", true, "fix096.exe", Vulnerability.PatchDetectedEnum.PDNo);
            Assert.True(CVResults.ProcessScanResults(computer, "win10", "ENU", DateTime.Now, "0", new[] { found }));
        }

        [Fact]
        public void ADetectedResultOfAScanIsRecordedForTheComputerAndCounted()
        {
            ScanFinds(out string vulId, out int computer, out int vul);

            Assert.Equal(1, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM CVDetected WHERE Computer_Idn = ? AND Vulnerability_Idn = ?", computer, vul));
            Assert.Equal(1, DB.db.ExecuteScalarP("SELECT Detected FROM Vulnerability WHERE Vulnerability_Idn = ?", vul));
        }

        [Fact]
        public void AQueuedRemovalOfScanResultsIsAppliedByTheMaintenanceRunAndRecounted()
        {
            ScanFinds(out string vulId, out int computer, out int vul);
            PatchTask.ScheduleRemoveScanStatus(vulId, "", false);

            Assert.True(PatchTask.ExecuteTasks(true));

            Assert.Equal(0, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM PatchTask WHERE Param1 = ?", vulId));
            Assert.Null(CVResults.Find(computer).GetEntry(vulId, "fix096.exe"));
            Assert.Equal(0, DB.db.ExecuteScalarP("SELECT Scanned FROM Vulnerability WHERE Vulnerability_Idn = ?", vul));
        }
    }
}
