using System;
using System.Collections.Generic;
using System.Linq;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using Xunit;
using LDRight = CyviVia.ManagementSuite.UserManagement.Common.Containers.LDRight;
using PermissionDefinition = CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition;
using Biz = CyviVia.ManagementSuite.UserManagement.Business;
using Ctr = CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace Tests.UserManagementBusiness
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class RightsTests
    {
        private static PermissionDefinition Granted(int id, params int[] rights)
        {
            return new PermissionDefinition { Id = id, AvailableRights = rights.Select(r => new LDRight { Id = r }).ToList() };
        }

        [Fact]
        public void AUserInAScopeAndARoleHasTheRightsTheRoleGrantsAndNoOthers()
        {
            Scope scope = LDScope.Add(new Scope { Name = UmData.Unique("Scope088"), Lastresolution = "2024-01-01T00:00:00" });
            ConsoleUser user = LDConsoleUser.Add(new ConsoleUser { Username = UmData.Unique(@"CORE\ann"), Objectsid = UmData.NewSid(), Usertype = (int)ConsoleUserType.LocalUser }, scope);
            Role role = UmData.NewRole("Remote helpers", UmData.Definition(CannedPermissions.RemoteControl, CannedRights.View));
            LDRole.AddMember(role, user.Idn);
            LDRole.AddMember(role, user.Idn);

            List<PermissionDefinition> rights = LDConsoleUser.GetRights(user.Idn, false);

            Assert.Equal(new[] { user.Idn }, LDRole.GetMemberIdns(role));
            Assert.True(LDConsoleUser.CheckRights(rights, new DALSALORPermission(DALSALORRights.RemoteControlView)));
            Assert.False(LDConsoleUser.CheckRights(rights, new DALSALORPermission(DALSALORRights.RemoteControlEdit)));
            Assert.True(LDConsoleUser.CheckUserPermission(user.Idn, (int)CannedPermissions.RemoteControl, (int)CannedRights.View, false));
            Assert.Equal(new[] { scope.Idn }, LDScope.GetUserScopes(LDConsoleUser.Get(user)).Select(s => s.Idn).ToArray());
        }

        [Fact]
        public void TheRightsCacheLoadsAUserOnceBySidWithRightsGroupsAndTeams()
        {
            ConsoleUser user = UmData.NewUser("cached");
            LDRole.AddMember(UmData.NewRole("Cached", UmData.Definition(CannedPermissions.Reports, CannedRights.View)), user.Idn);

            ConsoleUser loaded = RightsCache.GetUser(user.Objectsid);

            Assert.Equal(user.Idn, loaded.Idn);
            Assert.Same(loaded.RightsList, RightsCache.GetRights(user.Objectsid));
            Assert.True(LDConsoleUser.CheckRights(loaded.RightsList, new DALSALORPermission(DALSALORRights.ReportingReportRead)));
            Assert.Empty(RightsCache.GetGroups(user.Objectsid));
            RightsCache.RemoveUser(user.Objectsid);
            Assert.NotSame(loaded, RightsCache.GetUser(user.Objectsid));
        }

        [Fact]
        public void AnyOneRequiredRightIsEnoughAndTheSuiteAdministratorRightGrantsEverything()
        {
            List<PermissionDefinition> viewer = new List<PermissionDefinition> { Granted((int)CannedPermissions.Reports, 0) };
            List<PermissionDefinition> admin = new List<PermissionDefinition> { Granted((int)CannedPermissions.Administrator, 4) };

            Assert.True(LDConsoleUser.CheckRights(viewer, new DALSALORPermission(DALSALORRights.MobileView), new DALSALORPermission(DALSALORRights.ReportingReportRead)));
            Assert.False(LDConsoleUser.CheckRights(viewer, new DALSALORPermission(DALSALORRights.ReportingReportWrite)));
            Assert.False(LDConsoleUser.CheckRights(viewer));
            Assert.False(LDConsoleUser.CheckRights(viewer, new DALSALORPermission(DALSALORRights.Administrator)));
            Assert.True(LDConsoleUser.CheckRights(admin, new DALSALORPermission(DALSALORRights.MobileEdit)));
            Assert.True(LDConsoleUser.CheckRights(admin));
            Assert.False(LDConsoleUser.CheckRights(new List<PermissionDefinition> { Granted((int)CannedPermissions.Administrator, 0) }, new GenericPermission(1, 4)));
        }

        [Fact]
        public void OnlyDefinitionsLinkedToNoFeatureOrToALicensedOneSurviveTheLicenceFilter()
        {
            int id = new Random().Next(100000, 1000000);
            PermissionDefinition free = UmData.Definition(id, CannedRights.View);
            PermissionDefinition licensed = UmData.Definition(id + 1, CannedRights.View);
            Ctr.LicensedFeature feature = Biz.LicensedFeature.Add(new Ctr.LicensedFeature { Name = UmData.Unique("Feature") });
            Biz.RequiredLicensedFeature.Add(new Ctr.RequiredLicensedFeature { PermissionDefinitionIdn = licensed.Idn, LicensedFeatureIdn = feature.Idn });

            List<PermissionDefinition> left = Biz.PermissionDefinition.FilterByLicense(new List<PermissionDefinition> { free, licensed });

            Assert.Equal(new[] { free.Idn }, left.Select(d => d.Idn).ToArray());
        }
    }
}
