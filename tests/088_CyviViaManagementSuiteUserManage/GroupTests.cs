using System.Collections.Generic;
using System.Linq;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using Tests.DirectoryServiceBusiness;
using Xunit;

namespace Tests.UserManagementBusiness
{
    /// <summary>
    /// Needs db/start-database.sh and ldap/start-directory.sh (slapd with ldap/directory.ldif), and
    /// directorymanager.Business.dll beside the tests (the setup path when LdmainPath is unset).
    /// </summary>
    [Collection("SuiteDatabase")]
    public class GroupTests
    {
        private const string ConsoleAdminsSid = "S-1-5-21-1000-2000-3000-1201";
        private const string BobSid = "S-1-5-21-1000-2000-3000-1102";

        [Fact]
        public void AUserGetsTheRolesOfADirectoryGroupItBelongsToThroughANestedGroup()
        {
            int directory = DirectoryBusinessTests.ServerId();
            ConsoleUser group = LDConsoleUser.Add(new ConsoleUser { Username = UmData.Unique(@"SUITE\Console Admins"), Objectsid = ConsoleAdminsSid, Usertype = (int)ConsoleUserType.ActiveDirectoryGroup, ApmLdapServerIdn = directory });
            LDRole.AddMember(UmData.NewRole("Directory admins", UmData.Definition(CannedPermissions.Alerting, CannedRights.Deploy)), group.Idn);
            ConsoleUser bob = LDConsoleUser.Add(new ConsoleUser { Username = UmData.Unique(@"SUITE\bob"), Objectsid = BobSid, Usertype = (int)ConsoleUserType.LocalUser, ApmLdapServerIdn = directory });

            List<ConsoleUser> groups = LDConsoleUser.GetGroups(bob);

            Assert.Contains(group.Idn, groups.Select(g => g.Idn));
            Assert.Contains(group.Idn, LDConsoleUser.GetUserGroups(bob).Select(g => g.Idn));
            Assert.True(LDConsoleUser.CheckUserPermission(bob.Idn, (int)CannedPermissions.Alerting, (int)CannedRights.Deploy, false));
            Assert.Empty(LDConsoleUser.GetGroups(LDConsoleUser.Add(new ConsoleUser { Username = UmData.Unique(@"CORE\nobody"), Objectsid = UmData.NewSid(), Usertype = (int)ConsoleUserType.LocalUser })));
        }
    }
}
