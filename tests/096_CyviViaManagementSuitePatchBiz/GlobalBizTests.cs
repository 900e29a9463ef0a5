using System.Collections.Generic;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz;
using CyviVia.ManagementSuite.PatchBiz.AgentBehaviors;
using Xunit;

namespace Tests.PatchBiz
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class GlobalBizTests
    {
        [Fact]
        public void InitializeLeavesEveryProductUnlicensedAndMakesTheDefaultBehaviors()
        {
            GlobalBiz.Initialize(false);

            Assert.False(GlobalBiz.PatchManagerIsLicensed);
            Assert.False(GlobalBiz.SecurityManagerIsLicensed);
            Assert.False(GlobalBiz.CyviViaAVIsLicensed);
            Assert.Equal(0, PatchSettings.GetIntValue("AVAlertMask", 5));
            Assert.True(DB.db.ExecuteScalarP("SELECT COUNT(*) FROM AgentBehavior WHERE BehaviorType = ?", (int)BehaviorTypeEnum.EndpointSecurity) > 0);
            List<string> names = new List<string>();
            foreach (BehaviorTypeEnum type in new[] { BehaviorTypeEnum.Agent, BehaviorTypeEnum.Compliance, BehaviorTypeEnum.AntiVirus })
            {
                AgentBehavior made = AgentBehavior.FindWithGuid(type, AgentBehavior.GetDefaultBehaviorID(type));
                made.Delete();
                names.Add(made.Name);
            }
            Assert.All(names, name => Assert.DoesNotContain("String not found", name));
        }
    }
}
