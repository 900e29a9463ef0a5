/*
 * Maps the PERMISSIONRIGHT table, whose rows pair a permission key with an LDRIGHT key, onto
 * PermissionRight containers through the shared base adapter. ToArray lists key, permission and
 * right in the same order as Columns.
 */
using System.Collections.Generic;

using ldr = CyviVia.ManagementSuite.UserManagement.Data.Containers;
using ldc = CyviVia.ManagementSuite.UserManagement.Common.Containers;


namespace CyviVia.ManagementSuite.UserManagement.Data
{
    public class PermissionRightAdapter : ldr.ContainerDataAdapter
    {
        protected override string TableName
        {
            get { return "PERMISSIONRIGHT"; }
        }

        protected override string IdnColumnName
        {
            get { return "PERMISSIONRIGHT_IDN"; }
        }

        protected override string[] Columns
        {
            get { return new string[]{"PERMISSIONRIGHT_IDN", "PERMISSION_IDN", "LDRIGHT_IDN"}; }
        }
        public PermissionRightAdapter(ldc.PermissionRight obj)
            : base(obj)
        { }
        public override object[] ToArray<T>()
        {
            ldc.PermissionRight x = _container as ldc.PermissionRight;

            // Order must stay key, permission, right, to match Columns position by position when
            // Add and Update drop the key.
            return new object[] { x.Idn, x.PermissionIdn, x.LDRightIdn };
        }

        /// <summary>
        /// Matches the permission column rather than the row key, so one call can return several
        /// link rows. It uses the retried ExecuteTableP with the key as a parameter.
        /// </summary>
        public List<ldc.PermissionRight> GetByPermissionIdn(int idn)
        {
            string sql = "SELECT * FROM PERMISSIONRIGHT WHERE PERMISSION_IDN = ?";
            return ExecuteTableP<ldc.PermissionRight>(sql, new object[] { idn });
        }
    }
}
