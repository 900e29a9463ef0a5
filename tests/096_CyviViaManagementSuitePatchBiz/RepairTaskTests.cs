using System;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz;
using CyviVia.ManagementSuite.PatchBiz.AgentBehaviors;
using CyviVia.ManagementSuite.PatchBiz.Business;
using Xunit;

namespace Tests.PatchBiz
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class RepairTaskTests
    {
        [Fact]
        public void AGroupRepairTaskAddsAPolicyThatRepairsTheGroupByItsID()
        {
            string name = "Repair096-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            CustomVulnerabilityGroup group = CustomVulnerabilityGroup.GetRoot().NewGroup(name);
            AgentBehavior behavior = AgentBehavior.GetNewBehavior(BehaviorTypeEnum.Agent);

            ScheduleTasks.ScheduleGroupRepairTask("Repair " + name, name, true, false, behavior, 1, DB.ConnectionString);

            Assert.Equal(1, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM APM_POLICY_CFG WHERE Policy_Name = ? AND Policy_Cmd_Line LIKE ?", "Repair " + name, "%/repair \"group=" + group.ID + "\" /l%"));
            Assert.Equal(0, ScheduleTasks.ScheduleGroupRepairTask("Repair none", name + "-missing", false, false, behavior, 1, DB.ConnectionString));
        }

        [Fact]
        public void TheInstallHistoryOfAGroupListsItsPatchesWithOrWithoutAMinimumDate()
        {
            string id = "H096-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int computer = DB.db.ExecuteInsertP("Computer", new[] { "DeviceName", "DisplayName" }, id, id);
            DB.db.ExecuteNonQueryP("INSERT INTO ScopeComputer (Scope_Idn, Computer_Idn) SELECT Scope_Idn, ? FROM Scope", computer); // seen in the user's scope
            int vul = DB.db.ExecuteInsertP("Vulnerability", new[] { "Vul_ID", "Lang", "Type", "Status", "Severity", "PublishDate" }, id, "INTL", 0, 1, 1, DateTime.Now);
            DB.db.ExecuteInsertP("Patch", new[] { "Vulnerability_Idn", "UniqueFilename", "Name", "Ignore" }, vul, id + ".exe", id + ".exe", 0);
            DB.db.ExecuteInsertP("PatchHistory", new[] { "Computer_Idn", "Patch", "ActionCode", "ActionDate", "Type" }, computer, id + ".exe", 1, DateTime.Now, 0);
            CustomVulnerabilityGroup group = CustomVulnerabilityGroup.GetRoot().NewGroup(id);
            Assert.True(group.NewMember(Vulnerability.Find(id, "INTL")));

            Assert.Single(PatchInstallRecord.GetPatchInstallRecordsForGroup(group.ID));
            Assert.Single(PatchInstallRecord.GetPatchInstallRecordsForGroup(group.ID, DateTime.Now.AddDays(-1)));
            Assert.Empty(PatchInstallRecord.GetPatchInstallRecordsForGroup(group.ID, DateTime.Now.AddDays(1)));
        }
    }
}
