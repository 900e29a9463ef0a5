/*
 * Maps PERMISSION rows, each a key plus the permission definition it belongs to, to and from the
 * Permission container. The inherited adapter uses the table and columns given here, and ToArray
 * returns Idn then PermissionDefinitionIdn to match. GetByDefinition lists every permission of one
 * definition.
 */
using System;
using System.Collections.Generic;

namespace CyviVia.ManagementSuite.UserManagement.Data
{
    /// <summary>
    /// Data adapter for Permission, it handles the DB code and 
    /// converting to and from a container object.
    /// </summary>
    public class PermissionAdapter : Containers.ContainerDataAdapter
    {
        #region "Methods: Overloads/Overrides"
        protected override string TableName { get { return "PERMISSION"; } }
        protected override string IdnColumnName { get { return "PERMISSION_IDN"; } }
        protected override string[] Columns
        {
            get
            {
                return new string[] { 
                     "PERMISSION_IDN",
                     "PERMISSIONDEFINITION_IDN"
                };
            }
        }

        #endregion

        #region "Constructor/Destructor"
        public PermissionAdapter(UserManagement.Common.Containers.Permission obj) : base(obj) { }
        #endregion

        #region "Methods: To Array Functions"
        /// <summary>
        /// The two values line up with Columns by position: index 0 is the key and index 1 is the
        /// definition Idn.
        /// </summary>
        public override object[] ToArray<T>()
        {
            UserManagement.Common.Containers.Permission obj = _container as UserManagement.Common.Containers.Permission;
            return new object[] {
                obj.Idn,
                obj.PermissionDefinitionIdn
            };
        }
        #endregion

        #region "Methods: Queries"
        /// <summary>
        /// Takes the definition's Idn directly instead of a PermissionDefinition object, and
        /// returns one container per matching row.
        /// </summary>
        public List<UserManagement.Common.Containers.Permission> GetByDefinition(Int32 definitionIdn)
        {
            return ExecuteTableP<UserManagement.Common.Containers.Permission>(
                "SELECT * FROM PERMISSION WHERE PERMISSIONDEFINITION_IDN = ?", new object[] { definitionIdn });
        }
        #endregion

    }
}
