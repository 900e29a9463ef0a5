using System;
using System.Linq;
using System.Reflection;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using Xunit;
using static Tests.DirectoryServiceBusiness.DirectoryBusinessTests;

namespace Tests.UserManagementBusiness
{
    /// <summary>
    /// Console users as the console signs them in; needs db/start-database.sh and, for the
    /// directory user, ldap/start-directory.sh and directorymanager.Business.dll beside the tests.
    /// </summary>
    [Collection("SuiteDatabase")]
    public class ConsoleUserTests
    {
        private const string AliceSid = "S-1-5-21-1000-2000-3000-1101";

        [Fact]
        public void AllConsoleUsersAreListedBesideOnesAddedByNameOnly()
        {
            DBConsoleUser.GetOrCreate(UmData.Unique(@"CORE\byname"));
            ConsoleUser user = UmData.NewUser("listed");

            ConsoleUser listed = LDConsoleUser.GetAll().Single(u => u.Idn == user.Idn);

            Assert.Equal(new object[] { user.Username, 0, 0 }, new object[] { listed.Username, listed.Adrights, listed.Onsaturday });
        }

        [Fact]
        public void AUserIsFoundByNameWhateverItsCase()
        {
            string name = UmData.Unique(@"VERIFY\viktor");
            ConsoleUser user = LDConsoleUser.Add(new ConsoleUser { Username = name, Objectsid = UmData.NewSid(), Usertype = (int)ConsoleUserType.LocalUser });

            Assert.Equal(user.Idn, LDConsoleUser.GetByUserName(name.ToLowerInvariant().Replace("viktor", "VIKTOR")).Idn);
        }

        [Fact]
        public void AScopeIsSavedWithoutAResolutionDateAsSqlServerSavesIt()
        {
            Scope scope = LDScope.Add(new Scope { Name = UmData.Unique("Scope18") });

            Assert.True(scope.Idn > 0);
            Assert.Equal(new DateTime(1900, 1, 1), CyviViaDatabase.Get().ExecuteRowP("select LastResolution from Scope where Scope_Idn = ?", scope.Idn)["LASTRESOLUTION"]);
        }

        [Fact]
        public void ADirectoryUsersFirstSignInGoesThroughTheRoleOfItsGroup()
        {
            int directory = ServerId();
            CyviViaDatabase.Get().ExecuteNonQueryP("delete from ConsoleUser where ObjectSid = ? or UserName = ?", AliceSid, @"suite\ALICE");
            RightsCache.RemoveUser(AliceSid);
            ConsoleUser group = LDConsoleUser.Add(new ConsoleUser { Username = UmData.Unique(@"SUITE\Console Admins"), Objectsid = AdminsSid, Usertype = (int)ConsoleUserType.ActiveDirectoryGroup, ApmLdapServerIdn = directory });
            LDRole.AddMember(UmData.NewRole("Report readers", UmData.Definition(CannedPermissions.Reports, CannedRights.View)), group.Idn);
            // The directory groups earlier tests loaded stay cached for seconds, without the one added here.
            typeof(LDConsoleUser).GetField("cachedGroups", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            ConsoleUser alice = RightsCache.GetUser(AliceSid);

            Assert.Equal(@"SUITE\alice", alice.Username);
            Assert.True(alice.Idn > 0);
            Assert.True(LDConsoleUser.CheckRights(alice.RightsList, new DALSALORPermission(DALSALORRights.ReportingReportRead)));
            Assert.False(LDConsoleUser.CheckRights(alice.RightsList, new DALSALORPermission(DALSALORRights.ReportingReportWrite)));
        }
    }
}
