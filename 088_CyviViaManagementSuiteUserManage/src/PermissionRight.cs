/*
 * Thin business wrapper over PermissionRightAdapter. Every static method builds a fresh adapter
 * around a container and forwards a single call, so no state is shared between calls. Add, Delete,
 * Get and Update hand the caller's container to the adapter, while GetAll and GetByPermission use
 * an empty one.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    public class PermissionRight
    {
        Common.Containers.PermissionRight _obj;

        protected PermissionRight(Common.Containers.PermissionRight obj)
        {
            _obj = obj;
        }

        /// <summary>
        /// Add
        /// </summary>
        public static Common.Containers.PermissionRight Add(Common.Containers.PermissionRight obj)
        {
            CyviVia.ManagementSuite.UserManagement.Data.PermissionRightAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.PermissionRightAdapter(obj);

            // The returned record comes from the adapter's Add, not from the container the caller
            // passed in.
            return data.Add<Common.Containers.PermissionRight>();
        }

        public static void Delete(Common.Containers.PermissionRight obj)
        {
            CyviVia.ManagementSuite.UserManagement.Data.PermissionRightAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.PermissionRightAdapter(obj);

            // The row to remove is chosen by obj.Idn, which is passed explicitly to the adapter.
            data.Delete<Common.Containers.PermissionRight>(obj.Idn);
        }

        public static Common.Containers.PermissionRight Get(Common.Containers.PermissionRight obj)
        {
            CyviVia.ManagementSuite.UserManagement.Data.PermissionRightAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.PermissionRightAdapter(obj);
            return data.Get<Common.Containers.PermissionRight>(obj.Idn);
        }

        public static List<Common.Containers.PermissionRight> GetAll()
        {
            CyviVia.ManagementSuite.UserManagement.Data.PermissionRightAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.PermissionRightAdapter(new Common.Containers.PermissionRight());

            return data.GetAll<Common.Containers.PermissionRight>();
        }

        /// <summary>
        /// The record to change is chosen by the idn argument; obj.Idn is not passed to Update. For
        /// example, Update(5, obj) with obj.Idn 9 targets 5.
        /// </summary>
        public static void Update(int idn, Common.Containers.PermissionRight obj)
        {
            CyviVia.ManagementSuite.UserManagement.Data.PermissionRightAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.PermissionRightAdapter(obj);

            data.Update<Common.Containers.PermissionRight>(idn);
        }

        public static List<Common.Containers.PermissionRight> GetByPermission(Common.Containers.Permission perm)
        {
            // Lists rights by perm.Idn alone. A null perm throws NullReferenceException when its
            // Idn is read, after the adapter has already been built.
            return new CyviVia.ManagementSuite.UserManagement.Data.PermissionRightAdapter(new Common.Containers.PermissionRight()).GetByPermissionIdn(perm.Idn);
        }
    }
}
