using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz;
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
        }
    }
}
