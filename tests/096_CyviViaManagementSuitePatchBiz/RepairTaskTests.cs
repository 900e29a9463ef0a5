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
    }
}
