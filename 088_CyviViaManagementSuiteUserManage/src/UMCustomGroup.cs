/*
 * Stores and reads custom groups through CustomGroupAdapter, creating a new adapter around a
 * container for each call and keeping no state between calls. Besides add, get, update and delete
 * by Idn, it finds groups by GroupType, role groups by name or guid, and the groups nested under a
 * parent group.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using CyviVia.ManagementSuite.UserManagement.Data;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    /// <summary>
    /// All operations are static; the protected constructor only stores a container in _obj.
    /// </summary>
    public class UMCustomGroup
    {
        CustomGroup _obj;
        protected UMCustomGroup(CustomGroup obj)
        {
            _obj = obj;
        }

        public static CustomGroup Add(CustomGroup obj)
        {
            CustomGroupAdapter adapter = new CustomGroupAdapter(obj);
            return adapter.Add<CustomGroup>();
        }

        /// <summary>
        /// Only obj.Idn selects the row to delete.
        /// </summary>
        public static void Delete(CustomGroup obj)
        {
            CustomGroupAdapter adapter = new CustomGroupAdapter(obj);
            adapter.Delete<CustomGroup>(obj.Idn);
        }

        public static CustomGroup Get(CustomGroup obj)
        {
            CustomGroupAdapter adapter = new CustomGroupAdapter(obj);
            return adapter.Get<CustomGroup>(obj.Idn);
        }

        public static List<CustomGroup> GetAll()
        {
            CustomGroupAdapter adapter = new CustomGroupAdapter(new CustomGroup());
            return adapter.GetAll<CustomGroup>();
        }

        /// <summary>
        /// idn chooses the row and obj supplies the values, so obj.Idn does not have to match idn.
        /// </summary>
        public static void Update(int idn, CustomGroup obj)
        {
            CustomGroupAdapter adapter = new CustomGroupAdapter(obj);
            adapter.Update<CustomGroup>(idn);
        }

        /// <summary>
        /// Finds groups by type: a fresh, empty container builds the adapter, and the type is the
        /// only filter passed to it.
        /// </summary>
        public static List<CustomGroup> GetByType(GroupType type)
        {
            CustomGroupAdapter adapter = new CustomGroupAdapter(new CustomGroup());
            return adapter.GetByType(type);
        }

        /// <summary>
        /// Pulls Role customgroup based off of group name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static CustomGroup GetRoleByName(string name)
        {
            CustomGroupAdapter adapter = new CustomGroupAdapter(new CustomGroup());
            return adapter.GetRoleByName(name);
        }

        /// <summary>
        /// Pulls Role customgroup based off of guid
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static CustomGroup GetRoleByGuid(string guid)
        {
            CustomGroupAdapter adapter = new CustomGroupAdapter(new CustomGroup());
            return adapter.GetRoleByGuid(guid);
        }

        /// <summary>
        /// Pulls customgroups that are associated with the parent customgroup via credentials
        /// </summary>
        /// <param name="groupIdn"></param>
        /// <returns></returns>
        public static List<CustomGroup> GetNestedGroups(int groupIdn)
        {
            // The parent group is given by its Idn, not by a container.
            CustomGroupAdapter adapter = new CustomGroupAdapter(new CustomGroup());
            return adapter.GetNestedGroups(groupIdn);
        }      
    }
}
