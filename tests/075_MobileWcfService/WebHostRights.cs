using System;
using System.Collections.Generic;
using System.Security.Principal;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using Mobile.Public;
using Tests.MobileBusinessDatabasePart;
using Biz = CyviVia.ManagementSuite.UserManagement.Business;

namespace Tests.MobileWcfServicePart
{
    /// <summary>
    /// Console rights of an account the mobile web service checks (the caller's account; by default
    /// the account the tests run under). A role granting the given mobility permissions with the
    /// Edit right is made for it; Dispose deletes the role.
    /// </summary>
    public sealed class WebHostRights : IDisposable
    {
        private readonly Role role;

        public WebHostRights(params MobileRBAConstants.Permissions[] permissions)
            : this(WindowsIdentity.GetCurrent().Name, permissions)
        {
        }

        public WebHostRights(string name, params MobileRBAConstants.Permissions[] permissions)
        {
            int idn = Convert.ToInt32(MobileDb.Scalar("SELECT ConsoleUser_Idn FROM ConsoleUser WHERE UserName = ?", name) ?? 0);
            if (idn <= 0)
                idn = Biz.LDConsoleUser.Add(new ConsoleUser { Username = name, Objectsid = "S-1-5-21-7500-8500-9500-" + Environment.TickCount % 100000, Usertype = (int)ConsoleUserType.LocalUser }).Idn;
            LDRight edit = Biz.LDRight.GetByRightID(CannedRights.Edit) ?? Biz.LDRight.Add(new LDRight { Name = "Edit", Id = (int)CannedRights.Edit });
            var definitions = new List<PermissionDefinition>();
            foreach (MobileRBAConstants.Permissions p in permissions)
            {
                PermissionDefinition def = Biz.PermissionDefinition.Add(new PermissionDefinition { Name = "Permission " + (int)p, Id = (int)p }, new PermissionGroup(), new List<LDRight> { edit });
                def.AvailableRights = new List<LDRight> { edit };
                definitions.Add(def);
            }
            role = Biz.LDRole.Add(new Role { Name = "Mobility tests " + Guid.NewGuid().ToString("N"), Permissions = definitions });
            Biz.LDRole.AddMember(role, idn);
        }

        public void Dispose()
        {
            Biz.LDRole.DeleteRole(role);
        }
    }
}
