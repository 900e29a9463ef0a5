using System;
using CyviVia.ManagementSuite.PatchBiz;
using Xunit;

namespace Tests.PatchBiz
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class OutbreakTests
    {
        [Fact]
        public void AVirusSeenAgainKeepsOneOutbreakRecordWithTheLatestDate()
        {
            string virus = "EICAR-096-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            DateTime first = new DateTime(2026, 1, 2, 3, 4, 5), again = first.AddHours(5);

            OutbreakChecker.AddAVOutbreakData(virus, first);
            OutbreakChecker.AddAVOutbreakData(virus, again);

            var rows = OutbreakChecker.GetAVOutbreakData(virus).Rows;
            Assert.Equal(1, rows.Count);
            Assert.Equal(again, Convert.ToDateTime(rows[0]["EventDate"]));
        }
    }
}
