/*
 * Business access to permissions through PermissionAdapter. Each static method builds a fresh
 * adapter, either around the caller's container or around an empty one, forwards one call and
 * returns the adapter's result. No state carries from one call to the next.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    public class Permission
    {
        Common.Containers.Permission _obj;

        protected Permission(Common.Containers.Permission obj)
        {
            _obj = obj;
        }

        /// <summary>
        /// Add
        /// </summary>
        public static Common.Containers.Permission Add(Common.Containers.Permission obj)
        {
            CyviVia.ManagementSuite.UserManagement.Data.PermissionAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.PermissionAdapter(obj);

            return data.Add<Common.Containers.Permission>();
        }

        /// <summary>
        /// Deletes by obj.Idn. LDReset calls this only after all permission rights are gone.
        /// </summary>
        public static void Delete(Common.Containers.Permission obj)
        {
            CyviVia.ManagementSuite.UserManagement.Data.PermissionAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.PermissionAdapter(obj);

            data.Delete<Common.Containers.Permission>(obj.Idn);
        }

        public static Common.Containers.Permission Get(Common.Containers.Permission obj)
        {
            CyviVia.ManagementSuite.UserManagement.Data.PermissionAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.PermissionAdapter(obj);
            return data.Get<Common.Containers.Permission>(obj.Idn);
        }

        public static List<Common.Containers.Permission> GetAll()
        {
            CyviVia.ManagementSuite.UserManagement.Data.PermissionAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.PermissionAdapter(new Common.Containers.Permission());

            return data.GetAll<Common.Containers.Permission>();
        }

        /// <summary>
        /// The target is chosen by idn; obj.Idn is not passed to Update.
        /// </summary>
        public static void Update(int idn, Common.Containers.Permission obj)
        {
            CyviVia.ManagementSuite.UserManagement.Data.PermissionAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.PermissionAdapter(obj);

            data.Update<Common.Containers.Permission>(idn);
        }

        /// <summary>
        /// Takes a raw definition Idn, whereas PermissionRight.GetByPermission takes a whole
        /// Permission container.
        /// </summary>
        public static List<Common.Containers.Permission> GetByDefinition(int definitionIdn)
        {
            return new CyviVia.ManagementSuite.UserManagement.Data.PermissionAdapter(new Common.Containers.Permission()).GetByDefinition(definitionIdn);
        }
    }
}
