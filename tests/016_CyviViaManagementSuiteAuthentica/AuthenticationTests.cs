using System.Security.Authentication;
using CyviVia.ManagementSuite.Authentication;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using Tests.UserManagementBusiness;
using Xunit;

namespace Tests.Authentication
{
    /// <summary>Needs the database of db/start-database.sh; uses the records of tests/088.</summary>
    [Collection("SuiteDatabase")]
    public class AuthenticationTests
    {
        private const string Unattended = "CyviVia Default Unattended Authentication";

        [Fact]
        public void TheUnattendedPluginLogsAUserInBySidAndAnswersTheThreadsRightChecks()
        {
            ConsoleUser user = UmData.NewUser("service");
            LDRole.AddMember(UmData.NewRole("Report writers", UmData.Definition(CannedPermissions.Reports, CannedRights.View, CannedRights.Edit)), user.Idn);
            Assert.False(ResolutionFactory.CheckRights(DALSALORRights.ReportingReportRead));

            IAuthPlugin plugin = AuthFactory.GetAuthPlugin(Unattended, new DefaultCredential { UserName = user.Objectsid });
            ResolutionFactory.authPlugin = plugin;
            try
            {
                Assert.IsType<DefaultUnattendedPlugin>(plugin);
                Assert.Equal(user.Username, plugin.GetUserName());
                Assert.True(ResolutionFactory.CheckRights(DALSALORRights.ReportingReportWrite));
                Assert.False(ResolutionFactory.CheckRights(DALSALORRights.MobileView));
            }
            finally
            {
                ResolutionFactory.authPlugin = null;
            }
        }

        [Fact]
        public void TheUnattendedPluginFindsAUserByIdnAndRefusesOneWhoseRolesGrantNothing()
        {
            ConsoleUser granted = UmData.NewUser("byidn"), empty = UmData.NewUser("norights");
            LDRole.AddMember(UmData.NewRole("Viewers", UmData.Definition(CannedPermissions.Reports, CannedRights.View)), granted.Idn);
            LDRole.AddMember(UmData.NewRole("Empty"), empty.Idn);

            IAuthPlugin plugin = AuthFactory.GetAuthPlugin(Unattended, new DefaultCredential { Tag = granted.Idn });

            Assert.Equal(granted.Idn, plugin.GetUser().Idn);
            Assert.True(plugin.CheckRights(new DALSALORPermission(DALSALORRights.ReportingReportRead)));
            AuthenticationException refused = Assert.Throws<AuthenticationException>(() => AuthFactory.GetAuthPlugin(Unattended, new DefaultCredential { Tag = empty.Idn }));
            Assert.Equal("No rights exception", refused.Message);
            Assert.Null(AuthFactory.GetAuthPlugin("No such plug-in", new DefaultCredential()));
            Assert.Contains(Unattended, AuthFactory.GetAvailableAuthentications());
        }
    }
}
