/*
 * Business access to permission groups through PermissionGroupAdapter. Each static call creates
 * its own adapter, either around the caller's container or around an empty one, and returns the
 * adapter's result unchanged. Besides add, get, list, update and delete, it offers a name-sorted
 * list and lookups by name and by ID. It also resolves a permission definition to its group by
 * building a container from the definition's PermissionGroupIdn and reusing Get.
 */
using System;
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
        public class PermissionGroup
        {
                Common.Containers.PermissionGroup _obj;

                protected PermissionGroup(Common.Containers.PermissionGroup obj)
                {
                        _obj = obj;
                }

                /// <summary>
                /// Add
                /// </summary>
                public static Common.Containers.PermissionGroup Add(Common.Containers.PermissionGroup obj)
                {
                        CyviVia.ManagementSuite.UserManagement.Data.PermissionGroupAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.PermissionGroupAdapter(obj);

                        return data.Add<Common.Containers.PermissionGroup>();
                }

                /// <summary>
                /// Only obj.Idn is passed to the adapter's Delete; LDReset calls this last, once
                /// per group.
                /// </summary>
                public static void Delete(Common.Containers.PermissionGroup obj)
                {
                        CyviVia.ManagementSuite.UserManagement.Data.PermissionGroupAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.PermissionGroupAdapter(obj);

                        data.Delete<Common.Containers.PermissionGroup>(obj.Idn);
                }

                public static Common.Containers.PermissionGroup Get(Common.Containers.PermissionGroup obj)
                {
                        CyviVia.ManagementSuite.UserManagement.Data.PermissionGroupAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.PermissionGroupAdapter(obj);
                        return data.Get<Common.Containers.PermissionGroup>(obj.Idn);
                }

                public static List<Common.Containers.PermissionGroup> GetAll()
                {
                        CyviVia.ManagementSuite.UserManagement.Data.PermissionGroupAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.PermissionGroupAdapter(new Common.Containers.PermissionGroup());

                        return data.GetAll<Common.Containers.PermissionGroup>();
                }

                /// <summary>
                /// The record to change is chosen by idn rather than obj.Idn, so the two may
                /// differ.
                /// </summary>
                public static void Update(int idn, Common.Containers.PermissionGroup obj)
                {
                        CyviVia.ManagementSuite.UserManagement.Data.PermissionGroupAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.PermissionGroupAdapter(obj);

                        data.Update<Common.Containers.PermissionGroup>(idn);
                }

                public static List<Common.Containers.PermissionGroup> GetAllOrderByName()
                {
                        CyviVia.ManagementSuite.UserManagement.Data.PermissionGroupAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.PermissionGroupAdapter(new Common.Containers.PermissionGroup());

                        // Sorting is requested by handing the column name "NAME" to the adapter as
                        // text.
                        return data.GetAllOrderBy<Common.Containers.PermissionGroup>("NAME");
                }

                public static Common.Containers.PermissionGroup GetByName(String name)
                {
                        // The name is passed to the adapter's GetByName as given, with no trimming
                        // or null check here.
                        return new CyviVia.ManagementSuite.UserManagement.Data.PermissionGroupAdapter(new Common.Containers.PermissionGroup()).GetByName(name);
                }

                public static Common.Containers.PermissionGroup GetByID(int id)
                {
                        // Takes a plain int, whereas Get needs a container and reads its Idn. Both
                        // reach the same adapter type.
                        return new CyviVia.ManagementSuite.UserManagement.Data.PermissionGroupAdapter(new Common.Containers.PermissionGroup()).GetByID(id);
                }

                /// <summary>
                /// Returns null when the definition names no usable group. For example,
                /// PermissionGroupIdn null, 0 or -1 gives null, while 7 gives the group fetched
                /// with Idn 7. A null perm throws NullReferenceException.
                /// </summary>
                public static Common.Containers.PermissionGroup GetByPermissionDefinition(Common.Containers.PermissionDefinition perm)
                {
                        // Both tests must pass before the cast below, because casting a null
                        // nullable int throws InvalidOperationException.
                        if (perm.PermissionGroupIdn != null && perm.PermissionGroupIdn > 0)
                        {
                                // A bare container carrying only Idn is enough, since Get reads
                                // nothing but Idn.
                                Common.Containers.PermissionGroup pg = new Common.Containers.PermissionGroup();
                                pg.Idn = (int)perm.PermissionGroupIdn;
                                return Get(pg);
                        }

                        return null;
                }
        }
}
