using System.Collections.Generic;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz;
using Action = CyviVia.ManagementSuite.PatchBiz.XML.Action;
using Xunit;

namespace Tests.PatchBiz
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class SecurityEventTests
    {
        [Fact]
        public void AHipsEventOfAScanIsStoredForItsComputer()
        {
            int computer = 960000 + System.Environment.TickCount % 10000;
            Action a = new Action { name = "Blocked", status = "blocked", code = (int)SecurityActionCode.VIGMODE_ALERT_FILE_BREACH, type = (int)SecurityActionType.VIGMODE_REACT_DENY, date = 1700000000, user = "bob", configguid = "none" };

            HipsAction.RecordActions(DB.db, computer, new List<Action> { a });

            Assert.Equal(1, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM HipsAction WHERE Computer_Idn = ? AND ActionCode = ?", computer, (int)SecurityActionCode.VIGMODE_ALERT_FILE_BREACH));
        }
    }
}
