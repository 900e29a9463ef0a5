using System.Linq;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.UserManagement;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using Xunit;

namespace Tests.UserManagementBusiness
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class RoleTests
    {
        private static ERole Import(byte[] exported)
        {
            ERole role = (ERole)Exportable.ImportFromByteArray(exported, typeof(ERole));
            role.SaveToDB();
            return role;
        }

        [Fact]
        public void ARoleExportedFromOneCoreIsImportedWithItsPermissionsAndRights()
        {
            Role role = UmData.NewRole("Travelling", UmData.Definition(CannedPermissions.Reports, CannedRights.View, CannedRights.Edit));
            byte[] exported = new ERole(role).ExportToByteArray();
            LDRole.DeleteRole(role.Idn);
            Assert.Null(LDRole.GetRoleByGuid(role.Guid));

            Import(exported);

            Role back = LDRole.GetRoleByGuid(role.Guid);
            Assert.Equal(role.Name, back.Name);
            Assert.NotEqual(role.Idn, back.Idn);
            Assert.Equal(new[] { 0, 1 }, PermissionDefinitionOf(back, CannedPermissions.Reports).AvailableRights.Select(r => r.Id).OrderBy(i => i).ToArray());
        }

        private static CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition PermissionDefinitionOf(Role role, CannedPermissions id)
        {
            return LDRole.GetPermissions(role).Single(p => p.Id == (int)id);
        }

        [Fact]
        public void AnImportUpdatesTheRoleWithItsGuidInPlaceAndRenamesANewRoleWhoseNameIsTaken()
        {
            Role role = UmData.NewRole("Shared", UmData.Definition(CannedPermissions.Reports, CannedRights.View));
            ERole export = new ERole(role);
            export._role.Permissions = new[] { UmData.Definition(CannedPermissions.Mobile, CannedRights.Deploy) }.ToList();
            byte[] changed = export.ExportToByteArray();
            LDRole.Modify(new Role(LDRole.GetRole(role.Idn)) { Name = role.Name + " here", Permissions = role.Permissions });

            Import(changed);

            Role updated = LDRole.GetRole(role.Idn);
            Assert.Equal(role.Name + " here", updated.Name);
            Assert.Equal(new[] { (int)CannedPermissions.Mobile }, LDRole.GetPermissions(updated).Select(p => p.Id).ToArray());

            Role other = UmData.NewRole("Other", UmData.Definition(CannedPermissions.Reports, CannedRights.View));
            ERole clash = new ERole(new Role { Name = other.Name, Guid = UmData.Unique("CORE2"), Permissions = other.Permissions });
            Import(clash.ExportToByteArray());
            Assert.Equal(other.Name + "(2)", LDRole.GetRoleByGuid(clash.Guid).Name);
        }
    }
}
