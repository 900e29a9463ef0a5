using System;
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using Biz = CyviVia.ManagementSuite.UserManagement.Business;

namespace Tests.UserManagementBusiness
{
    /// <summary>The user management records the tests make, through the business layer.</summary>
    internal static class UmData
    {
        private static readonly Random random = new Random();

        internal static string Unique(string name)
        {
            return name + "-" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        internal static string NewSid()
        {
            lock (random)
                return "S-1-5-21-7000-8000-9000-" + random.Next(100000, int.MaxValue);
        }

        /// <summary>The stored right with this id (a CannedRights value), added once.</summary>
        internal static LDRight Right(CannedRights id)
        {
            return Biz.LDRight.GetByRightID(id) ?? Biz.LDRight.Add(new LDRight { Name = id.ToString(), Id = (int)id });
        }

        /// <summary>A stored definition with this id that grants the given rights.</summary>
        internal static PermissionDefinition Definition(int id, params CannedRights[] rights)
        {
            List<LDRight> granted = new List<LDRight>();
            foreach (CannedRights r in rights)
                granted.Add(Right(r));
            PermissionDefinition def = Biz.PermissionDefinition.Add(
                new PermissionDefinition { Name = "Permission " + id, Id = id }, new PermissionGroup(), granted);
            def.AvailableRights = granted;
            return def;
        }

        internal static PermissionDefinition Definition(CannedPermissions id, params CannedRights[] rights)
        {
            return Definition((int)id, rights);
        }

        internal static ConsoleUser NewUser(string name)
        {
            return Biz.LDConsoleUser.Add(new ConsoleUser { Username = Unique(@"CORE\" + name), Objectsid = NewSid(), Usertype = (int)ConsoleUserType.LocalUser });
        }

        internal static Role NewRole(string name, params PermissionDefinition[] permissions)
        {
            return Biz.LDRole.Add(new Role { Name = Unique(name), Permissions = new List<PermissionDefinition>(permissions) });
        }
    }
}
