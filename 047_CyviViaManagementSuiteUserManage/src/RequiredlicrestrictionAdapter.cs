/*
 * Maps the RequiredLicRestriction table, whose rows tie a custom group and a permission definition
 * to a license restriction, onto Requiredlicrestriction containers. ToArray follows Columns with
 * the key first, so the base insert and update can drop it. One lookup lists all rows for a
 * license restriction, and the other fetches the single row for a permission definition and
 * license restriction pair.
 */
using System.Collections.Generic;

using ldr = CyviVia.ManagementSuite.UserManagement.Data.Containers;
using ldc = CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Data
{
    public class RequiredlicrestrictionAdapter : ldr.ContainerDataAdapter
    {
        protected override string TableName
        {
            get { return "RequiredLicRestriction"; }
        }

        protected override string IdnColumnName
        {
            get { return "REQUIREDLICRESTRICTION_IDN"; }
        }

        protected override string[] Columns
        {
            get { return new string[]{"REQUIREDLICRESTRICTION_IDN", "CUSTOMGROUP_IDN", "PERMISSIONDEFINITION_IDN", "LICENSERESTRICTION_IDN"}; }
        }
        public RequiredlicrestrictionAdapter(ldc.Requiredlicrestriction obj)
            : base(obj)
        { }
        public override object[] ToArray<T>()
        {
            ldc.Requiredlicrestriction x = _container as ldc.Requiredlicrestriction;

            return new object[] { x.Idn, x.CustomgroupIdn, x.PermissiondefinitionIdn, x.LicenserestrictionIdn };
        }

        /// <summary>
        /// Only res.Idn is read from the restriction passed in, and a null res throws before any
        /// query runs. Several rows can share one restriction, so a list comes back.
        /// </summary>
        public List<ldc.Requiredlicrestriction> GetByLicenseRestriction(ldc.Licenserestriction res)
        {
            string sql = "SELECT * FROM RequiredLicRestriction WHERE LicenseRestriction_Idn = ?";
            return ExecuteTableP<ldc.Requiredlicrestriction>(sql, new object[] { res.Idn });
        }

        /// <summary>
        /// The two arguments fill the placeholders in order: permission definition first, then
        /// license restriction. CUSTOMGROUP_IDN plays no part in the match.
        /// </summary>
        public ldc.Requiredlicrestriction GetByPermAndLic(int permissionDefinitionIdn, int licensedRestrictionIdn)
        {
            string sql = "SELECT * FROM RequiredLicRestriction WHERE PermissionDefinition_idn = ? AND LicenseRestriction_Idn = ?";
            return ExecuteRowP<ldc.Requiredlicrestriction>(sql, new object[] { permissionDefinitionIdn, licensedRestrictionIdn });
        }
    }
}
