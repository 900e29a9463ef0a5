using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using CyviVia.DirectoryService.Business;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using Xunit;
using static Tests.DirectoryServiceBusiness.DirectoryBusinessTests;
using DirectoryManager = CyviVia.DirectoryService.Business.DirectoryManager;
using Biz = CyviVia.ManagementSuite.UserManagement.Business;
using Containers = CyviVia.ManagementSuite.UserManagement.Common.Containers;
using PermissionDefinition = CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition;
using Right = CyviVia.ManagementSuite.UserManagement.Common.Containers.LDRight;

namespace Tests.DirectoryServiceBusiness
{
    /// <summary>Console users backed by directory principals; needs the database and the directory.</summary>
    [Collection("SuiteDatabase")]
    public class ConsoleUserDirectoryTests
    {
        private const string AliceSid = "S-1-5-21-1000-2000-3000-1101";
        private const string BobSid = "S-1-5-21-1000-2000-3000-1102";
        private const string HelpdeskSid = "S-1-5-21-1000-2000-3000-1202";
        private const string ViewersSid = "S-1-5-21-1000-2000-3000-1203";

        private static void Forget(params string[] sids)
        {
            foreach (string sid in sids)
                CyviViaDatabase.Get().ExecuteNonQueryP("delete from ConsoleUser where ObjectSid = ?", sid);
        }

        [Fact]
        public void AddsAConsoleUserAndSyncsItsNameDisplayNameAndMailFromTheDirectory()
        {
            Forget(AliceSid);

            Assert.True(DirectoryManager.AddConsoleUser(@"SUITE\a.anders", "", AliceSid, "user", 0, ServerId()));

            ConsoleUser stored = LDConsoleUser.GetBySid(AliceSid);
            Assert.Equal(new object[] { @"SUITE\alice", "Alice Anders", "alice@suite.test", (int)ConsoleUserType.Ldap, ServerId() },
                new object[] { stored.Username, stored.Displayname, stored.Email, stored.Usertype, stored.ApmLdapServerIdn });
            Assert.True(DirectoryManager.IsConsoleUser(AliceSid));
        }

        [Fact]
        public void GroupsAreTypedByTheirGroupTypeAndListTheirDirectMembers()
        {
            Forget(AdminsSid, ViewersSid);

            Assert.True(DirectoryManager.AddConsoleUser(@"SUITE\Console Admins", "Console Admins", AdminsSid, "group", unchecked((int)0x80000002), ServerId()));
            Assert.True(DirectoryManager.AddConsoleUser(@"SUITE\Report Viewers", "Report Viewers", ViewersSid, "Group", 2, ServerId()));

            ConsoleUser admins = LDConsoleUser.GetBySid(AdminsSid);
            Assert.Equal((int)ConsoleUserType.SLG, admins.Usertype);
            Assert.Equal((int)ConsoleUserType.DLG, LDConsoleUser.GetBySid(ViewersSid).Usertype);
            Assert.Equal(new[] { AliceSid, HelpdeskSid }, new DirectoryManager().GetMemberSids(admins).ToArray());
            Assert.Empty(new DirectoryManager().GetMemberSids(new ConsoleUser { Usertype = (int)ConsoleUserType.Ldap, Objectsid = AliceSid, ApmLdapServerIdn = ServerId() }));
        }

        [Fact]
        public void AUsersGroupSidsIncludeGroupsReachedThroughOtherGroups()
        {
            ConsoleUser bob = new ConsoleUser { Username = @"SUITE\bob", Objectsid = BobSid, ApmLdapServerIdn = ServerId(), Usertype = (int)ConsoleUserType.Ldap };

            List<string> sids = new DirectoryManager().GetGroupMembershipSids(bob);

            Assert.Equal(new[] { HelpdeskSid, AdminsSid }, sids.ToArray());
            Assert.Equal("S-1-5-21-1000-2000-3000-1102", bob.Principal.Sid.Value);
            Assert.Empty(new DirectoryManager().GetGroupMembershipSids(new ConsoleUser { Username = @"SUITE\nobody", Objectsid = "S-1-5-21-1-2-3-4", ApmLdapServerIdn = ServerId() }));
        }

        [Fact]
        public void ADirectoryConnectionNamesItsAccountInTheDomainsNetBiosName()
        {
            DirectoryManager manager = new DirectoryManager();

            Principal alice = manager.GetPrincipal(AliceSid, IdentityType.Sid, ServerId());

            Assert.Equal("SUITE", manager.GetDomainNetBIOSName(Url));
            Assert.Equal(@"SUITE\" + Admin, alice.Context.UserName);
            Assert.Equal("alice", alice.SamAccountName);
        }

        [Fact]
        public void RbaRightsAreThoseOfTheDatabaseSessionsConsoleUser()
        {
            Right view = Biz.LDRight.GetByRightID(CannedRights.View) ?? Biz.LDRight.Add(new Right { Name = "View", Id = (int)CannedRights.View });
            PermissionDefinition remote = Biz.PermissionDefinition.Add(
                new PermissionDefinition { Name = "Permission " + (int)CannedPermissions.RemoteControl, Id = (int)CannedPermissions.RemoteControl },
                new Containers.PermissionGroup(), new List<Right> { view });
            remote.AvailableRights = new List<Right> { view };
            Role role = LDRole.Add(new Role { Name = Unique("Rba061"), Permissions = new List<PermissionDefinition> { remote } });
            ConsoleUser user = LDConsoleUser.Add(new ConsoleUser { Username = Unique(@"CORE\rba"), Objectsid = "S-1-5-21-61-61-61-" + System.Environment.TickCount, Usertype = (int)ConsoleUserType.LocalUser });
            LDRole.AddMember(role, user.Idn);

            int before = CyviViaDatabase.Get().IDal.UserID;
            try
            {
                CyviViaDatabase.Get().IDal.UserID = user.Idn;
                Assert.True(DirectoryManager.CheckRBARight(CannedPermissions.RemoteControl, CannedRights.View));
                Assert.False(DirectoryManager.CheckRBARight(CannedPermissions.RemoteControl, CannedRights.Edit));
                CyviViaDatabase.Get().IDal.UserID = -1;
                Assert.False(DirectoryManager.CheckRBARight(CannedPermissions.RemoteControl, CannedRights.View));
            }
            finally
            {
                CyviViaDatabase.Get().IDal.UserID = before;
            }
        }
    }
}
