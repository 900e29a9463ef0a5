using System.Collections;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using Xunit;

namespace Tests.SoftwareDistributionBusiness
{
    /// <summary>Needs the database and the web host (web/start-web.sh: the core's softwaredistribution.asmx stand-in).</summary>
    [Collection("SuiteDatabase")]
    public class CustomScriptsTests
    {
        private static string NewScript(int owner, int scriptType)
        {
            string name = Tools.Unique("script");
            DB.db.ExecuteInsertP("Script", new[] { "FileName", "ScriptType", "ConsoleUser_Idn" }, new object[] { name, scriptType, owner });
            return name;
        }

        [Fact]
        public void TheCoreListsAUsersOwnAndThePublicScriptsButNotOthersOrDeploymentOnes()
        {
            int user = Tools.NewOwner(), other = Tools.NewOwner();
            string own = NewScript(user, 0), shared = NewScript(1, 0), deployment = NewScript(user, 1), others = NewScript(other, 0);

            ArrayList scripts = CustomScripts.GetAllScripts("127.0.0.1:18080", DB.ConnectionString, user);

            Assert.Contains(own, scripts.ToArray());
            Assert.Contains(shared, scripts.ToArray());
            Assert.DoesNotContain(deployment, scripts.ToArray());
            Assert.DoesNotContain(others, scripts.ToArray());
            Assert.True(scripts.IndexOf(own) < scripts.IndexOf(shared) == string.CompareOrdinal(own, shared) < 0);
        }
    }
}
