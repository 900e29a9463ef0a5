/*
 * Gives the role code a static facade over the link rows that tie a custom group to a permission,
 * with Idn as the row key and MemberIdn holding the permission's Idn. Each call wraps the given
 * container in a new Data.CustomGroupPermissionAdapter and delegates to it, so no state is kept
 * between calls.
 */
using System.Collections.Generic;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    public class CustomGroupPermission
    {
        Common.Containers.CustomGroupPermission _obj;

        /// <summary>
        /// The constructor is protected, so only derived types create instances; the static methods
        /// never use one.
        /// </summary>
        protected CustomGroupPermission(Common.Containers.CustomGroupPermission obj)
        {
            _obj = obj;
        }

        public static Common.Containers.CustomGroupPermission Add(Common.Containers.CustomGroupPermission obj)
        {
            Data.CustomGroupPermissionAdapter adapter = new Data.CustomGroupPermissionAdapter(obj);
            return adapter.Add<Common.Containers.CustomGroupPermission>();
        }

        public static void Delete(Common.Containers.CustomGroupPermission obj)
        {
            Data.CustomGroupPermissionAdapter adapter = new Data.CustomGroupPermissionAdapter(obj);
            adapter.Delete<Common.Containers.CustomGroupPermission>(obj.Idn);
        }

        public static Common.Containers.CustomGroupPermission Get(Common.Containers.CustomGroupPermission obj)
        {
            Data.CustomGroupPermissionAdapter adapter = new Data.CustomGroupPermissionAdapter(obj);
            return adapter.Get<Common.Containers.CustomGroupPermission>(obj.Idn);
        }

        public static List<Common.Containers.CustomGroupPermission> GetAll()
        {
            Data.CustomGroupPermissionAdapter da = new Data.CustomGroupPermissionAdapter(new Common.Containers.CustomGroupPermission());
            return da.GetAll<Common.Containers.CustomGroupPermission>();
        }

        public static void Update(int idn, Common.Containers.CustomGroupPermission obj)
        {
            Data.CustomGroupPermissionAdapter adapter = new Data.CustomGroupPermissionAdapter(obj);
            adapter.Update<Common.Containers.CustomGroupPermission>(idn);
        }

        /// <summary>
        /// Only role.Idn is read, so a Role carrying just its Idn is enough. DeleteRole(int)
        /// depends on this.
        /// </summary>
        public static List<Common.Containers.CustomGroupPermission> GetByRole(Common.Containers.Role role)
        {
            Data.CustomGroupPermissionAdapter ada = new Data.CustomGroupPermissionAdapter(new Common.Containers.CustomGroupPermission());
            return ada.GetByCustomGroupIdn(role.Idn);
        }
    }
}
