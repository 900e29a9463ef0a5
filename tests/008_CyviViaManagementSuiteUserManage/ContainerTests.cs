using System;
using System.Collections.Generic;
using System.Data;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using Xunit;

namespace Tests.UserManagementCommon
{
    public class ContainerTests
    {
        private static DataTable Table(params string[] columns)
        {
            DataTable table = new DataTable();
            foreach (string column in columns)
                table.Columns.Add(column, column.EndsWith("HOUR") || column == "LASTLOGIN" ? typeof(DateTime) : typeof(object));
            return table;
        }

        [Fact]
        public void ConsoleUserRowsBecomeUsersWithEmptyNullableColumnsLeftNull()
        {
            DataTable table = Table("CONSOLEUSER_IDN", "USERNAME", "RIGHTS", "EMAIL", "ADRIGHTS", "USETIMEFILTER", "STARTHOUR", "STOPHOUR",
                "ONSUNDAY", "ONMONDAY", "ONTUESDAY", "ONWEDNESDAY", "ONTHURSDAY", "ONFRIDAY", "ONSATURDAY", "ZONED", "USERTYPE", "LASTLOGIN",
                "GROUPS", "OBJECTSID", "APM_LDAP_SERVER_IDN", "DISPLAYNAME");
            DateTime start = new DateTime(2024, 1, 1, 8, 30, 0);
            table.Rows.Add(7, @"CORE\ann", 3, "ann@example.test", 0, 1, start, DBNull.Value, 0, 1, 1, 1, 1, 1, 0, 0, 2, DBNull.Value, "", "S-1-5-21-1-2-3-500", "x", "Ann");

            List<ConsoleUser> users = new ConsoleUser().PopulateFromTable<ConsoleUser>(table);

            ConsoleUser user = Assert.Single(users);
            Assert.Equal(7, user.Idn);
            Assert.Equal(@"CORE\ann", user.Username);
            Assert.Equal("ann", user.ShortName);
            Assert.Equal(start, user.Starthour);
            Assert.Null(user.Stophour);
            Assert.Equal(1, user.Onfriday);
            Assert.Equal((int)ConsoleUserType.ActiveDirectoryGroup, user.Usertype);
            Assert.Null(user.ApmLdapServerIdn);
            Assert.Equal("Ann", user.Displayname);
        }

        [Fact]
        public void ARequiredNumberMissingFromARowFailsWithTheColumnsName()
        {
            DataTable table = Table("SCOPE_IDN", "PARENTSCOPE_IDN", "DIRECTORY_IDN", "NAME", "DESCRIPTION", "SCOPETYPE", "BNF", "LASTRESOLUTION");
            table.Rows.Add(4, DBNull.Value, 0, "All", "", 0, "", "");

            Exception e = Assert.Throws<Exception>(() => new Scope().PopulateFromTable<Scope>(table));

            Assert.StartsWith("Error in Utility.GetIntFromRow: column = PARENTSCOPE_IDN", e.Message);
            Assert.Null(Utils.GetIntOrNullFromRow(table.Rows[0], "NO_SUCH_COLUMN"));
        }

        [Fact]
        public void TheStoredAdministratorRoleShowsItsDisplayNameAndRightsRoundTripThroughXml()
        {
            Role admin = new Role();
            admin.Name = Role.AdminRole;
            PermissionDefinition def = new PermissionDefinition { Idn = 5, Name = "Reports", Id = 33, AvailableRights = new List<LDRight> { new LDRight { Idn = 2, Name = "View", Id = 0 } } };

            List<PermissionDefinition> back = Container.FromStringList<PermissionDefinition>(Container.ToStringList(new List<PermissionDefinition> { def }));

            Assert.Equal("CyviVia Administrators", admin.Name);
            Assert.True(def.StringCompare(Assert.Single(back)));
            Assert.True(back[0].IsRightSet((int)CannedRights.View));
            Assert.False(back[0].IsRightSet((int)CannedRights.Edit));
        }
    }
}
