/*
 * Maps PERMISSIONGROUP rows to and from the PermissionGroup container and finds a group by name or
 * by its ID. The table, key and column list configure the inherited adapter, and ToArray hands
 * over the values in the order of those columns.
 */
using System;

namespace CyviVia.ManagementSuite.UserManagement.Data
{
    /// <summary>
    /// Data adapter for PermissionGroup, it handles the DB code and 
    /// converting to and from a container object.
    /// </summary>
    public class PermissionGroupAdapter : Containers.ContainerDataAdapter
    {
        #region "Methods: Overloads/Overrides"
        protected override string TableName { get { return "PERMISSIONGROUP"; } }
        protected override string IdnColumnName { get { return "PERMISSIONGROUP_IDN"; } }
        /// <summary>
        /// PERMISSIONGROUP_IDN is the row key; ID is a separate column, and it is the one GetByID
        /// searches.
        /// </summary>
        protected override string[] Columns
        {
            get
            {
                return new string[] { 
                     "PERMISSIONGROUP_IDN",
                     "NAME",
                     "ID"
                };
            }
        }

        #endregion

        #region "Constructor/Destructor"
        public PermissionGroupAdapter(UserManagement.Common.Containers.PermissionGroup obj) : base(obj) { }
        #endregion

        #region "Methods: To Array Functions"
        /// <summary>
        /// Returns Idn, Name and Id at positions 0, 1 and 2, as listed in Columns.
        /// </summary>
        public override object[] ToArray<T>()
        {
            UserManagement.Common.Containers.PermissionGroup obj = _container as UserManagement.Common.Containers.PermissionGroup;
            return new object[] {
                obj.Idn,
                obj.Name,
                obj.Id
            };
        }
        #endregion

        #region "Methods: Queries"
        /// <summary>
        /// Matches the NAME column exactly, passed as the value of the placeholder, and returns one
        /// group.
        /// </summary>
        public UserManagement.Common.Containers.PermissionGroup GetByName(string name)
        {
            return ExecuteRowP<UserManagement.Common.Containers.PermissionGroup>(
                "SELECT * FROM PERMISSIONGROUP WHERE NAME = ?", new object[] { name });
        }

        /// <summary>
        /// Queries ID, not PERMISSIONGROUP_IDN, so the argument is the group's ID value rather than
        /// its row key.
        /// </summary>
        public UserManagement.Common.Containers.PermissionGroup GetByID(int id)
        {
            return ExecuteRowP<UserManagement.Common.Containers.PermissionGroup>(
                "SELECT * FROM PERMISSIONGROUP WHERE ID = ?", new object[] { id });
        }
        #endregion

    }
}
