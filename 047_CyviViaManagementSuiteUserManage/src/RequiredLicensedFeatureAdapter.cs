/*
 * Maps RequiredLicensedFeature rows to and from the container of the same name; each row ties a
 * licensed feature to a custom group and a permission definition. The inherited adapter takes its
 * table and columns from the overrides, and ToArray returns the four values in column order. Two
 * overloads list the rows for one permission definition.
 */
using System;
using System.Collections.Generic;

namespace CyviVia.ManagementSuite.UserManagement.Data
{
    /// <summary>
    /// Data adapter for RequiredLicensedFeature, it handles the DB code and 
    /// converting to and from a container object.
    /// </summary>
    public class RequiredLicensedFeatureAdapter : Containers.ContainerDataAdapter
    {
        #region "Methods: Overloads/Overrides"
        protected override string TableName { get { return "RequiredLicensedFeature"; } }
        protected override string IdnColumnName { get { return "RequiredLicensedFeature_IDN"; } }
        /// <summary>
        /// Column order must follow ToArray: key, custom group, permission definition, licensed
        /// feature.
        /// </summary>
        protected override string[] Columns
        {
            get
            {
                return new string[] { 
                     "RequiredLicensedFeature_IDN",
                     "CUSTOMGROUP_IDN",
                     "PERMISSIONDEFINITION_IDN",
                     "LICENSEDFEATURE_IDN"
                };
            }
        }

        #endregion

        #region "Constructor/Destructor"
        public RequiredLicensedFeatureAdapter(UserManagement.Common.Containers.RequiredLicensedFeature obj) : base(obj) { }
        #endregion

        #region "Methods: To Array Functions"
        public override object[] ToArray<T>()
        {
            UserManagement.Common.Containers.RequiredLicensedFeature obj = _container as UserManagement.Common.Containers.RequiredLicensedFeature;
            return new object[] {
                obj.Idn,
                obj.CustomGroupIdn,
                obj.PermissionDefinitionIdn,
                obj.LicensedFeatureIdn
            };
        }
        #endregion

        #region "Methods: Queries"
        /// <summary>
        /// This overload reads def.Idn, so def must not be null; it runs the same query as the
        /// Int32 overload.
        /// </summary>
        public List<UserManagement.Common.Containers.RequiredLicensedFeature> GetByPermissionDef(
            UserManagement.Common.Containers.PermissionDefinition def)
        {
            return ExecuteTableP<UserManagement.Common.Containers.RequiredLicensedFeature>(
                "SELECT * FROM RequiredLicensedFeature WHERE PERMISSIONDEFINITION_IDN = ?", new object[] { def.Idn });
        }

        /// <summary>
        /// This overload serves callers holding only the definition's Idn and returns one container
        /// per row that names it.
        /// </summary>
        public List<UserManagement.Common.Containers.RequiredLicensedFeature> GetByPermissionDef(
            Int32 defIdn)
        {
            return ExecuteTableP<UserManagement.Common.Containers.RequiredLicensedFeature>(
                "SELECT * FROM RequiredLicensedFeature WHERE PERMISSIONDEFINITION_IDN = ?", new object[] { defIdn });
        }

        #endregion

    }
}
