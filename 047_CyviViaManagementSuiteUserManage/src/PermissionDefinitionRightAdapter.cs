/*
 * Maps PermissionDefinitionRight rows to and from their container object; each row links one
 * permission definition to one LDRight. The table name, key column and column list tell the
 * inherited ContainerDataAdapter what to read and write. ToArray supplies the container's values
 * in that same column order. The two queries look up links by definition, alone or together with a
 * right.
 */
using System;
using System.Collections.Generic;

namespace CyviVia.ManagementSuite.UserManagement.Data
{
    /// <summary>
    /// Data adapter for PermissionDefinitionRight, it handles the DB code and 
    /// converting to and from a container object.
    /// </summary>
    public class PermissionDefinitionRightAdapter : Containers.ContainerDataAdapter
    {
        #region "Methods: Overloads/Overrides"
        protected override string TableName { get { return "PermissionDefinitionRight"; } }
        protected override string IdnColumnName { get { return "PERMISSIONDEFINITIONRIGHT_IDN"; } }
        /// <summary>
        /// Column order matches the value order in ToArray: key, definition Idn, right Idn.
        /// </summary>
        protected override string[] Columns
        {
            get
            {
                return new string[] { 
                     "PERMISSIONDEFINITIONRIGHT_IDN",
                     "PERMISSIONDEFINITION_IDN",
                     "LDRIGHT_IDN"
                };
            }
        }

        #endregion

        #region "Constructor/Destructor"
        public PermissionDefinitionRightAdapter(UserManagement.Common.Containers.PermissionDefinitionRight obj) : base(obj) { }
        #endregion

        #region "Methods: To Array Functions"
        /// <summary>
        /// Casts the wrapped container to PermissionDefinitionRight and returns its three values in
        /// Columns order, so index 1 holds PermissionDefinitionIdn and index 2 holds LDRightIdn.
        /// </summary>
        public override object[] ToArray<T>()
        {
            UserManagement.Common.Containers.PermissionDefinitionRight obj = _container as UserManagement.Common.Containers.PermissionDefinitionRight;
            return new object[] {
                obj.Idn,
                obj.PermissionDefinitionIdn,
                obj.LDRightIdn
            };
        }
        #endregion

        #region "Methods: Queries"
        /// <summary>
        /// Returns the one link for a definition and right pair. The two ? placeholders are filled
        /// in order, def.Idn first, then right.Idn. Both arguments are dereferenced before the
        /// query runs, so neither may be null.
        /// </summary>
        public UserManagement.Common.Containers.PermissionDefinitionRight GetByDefinitionAndRight(CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition def, CyviVia.ManagementSuite.UserManagement.Common.Containers.LDRight right)
        {
            return ExecuteRowP<CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight>(
                "SELECT * FROM PermissionDefinitionRight WHERE PERMISSIONDEFINITION_IDN = ? AND LDRIGHT_IDN = ?", 
                new object[] {def.Idn, right.Idn });
        }
        /// <summary>
        /// Returns every right link of the definition as a list, one container per matching row.
        /// </summary>
        public List<UserManagement.Common.Containers.PermissionDefinitionRight> GetByDefinition(CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition def)
        {
            return ExecuteTableP<CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight>(
                "SELECT * FROM PermissionDefinitionRight WHERE PERMISSIONDEFINITION_IDN = ?",
                new object[] { def.Idn });
        }
        #endregion

    }
}
